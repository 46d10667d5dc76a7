// Stand-in for the XNA Framework backend (see STANDIN in the README): the shared stand-in render
// system, without a fixed-function pipeline, so the demos draw through their own shaders.
namespace Facilis.Graphics.Xna
{
    public class XnaRenderSystem : RenderSystem
    {
        public XnaRenderSystem()
            : base( false )
        {
        }
    }
}
