// Stand-in for the Direct3D 9 backend (see STANDIN in the README): the shared stand-in render
// system, with a fixed-function pipeline.
namespace Facilis.Graphics.ManagedDirect3D9
{
    public class D3D9RenderSystem : RenderSystem
    {
        public D3D9RenderSystem()
            : base( true )
        {
        }
    }
}
