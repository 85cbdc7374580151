// Stands in for the HelixToolkit-side offscreen render target that Zalvavio.SharpDX's BackendRenderer keeps: a texture made
// on the given device from the given description.
using SharpDX.Direct3D11;

namespace HelixToolkit.Wpf.SharpDX
{
    public class RenderTarget
    {
        public RenderTarget(Device device, Texture2DDescription description)
        {
            Texture2D = new Texture2D(device, description);
        }

        public Texture2D Texture2D { get; }
    }
}
