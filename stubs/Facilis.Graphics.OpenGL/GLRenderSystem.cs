// Stand-in for the OpenGL backend (see STANDIN in the README): the shared stand-in render system,
// with a fixed-function pipeline.
namespace Facilis.Graphics.OpenGL
{
    public class GLRenderSystem : RenderSystem
    {
        public GLRenderSystem()
            : base( true )
        {
        }
    }
}
