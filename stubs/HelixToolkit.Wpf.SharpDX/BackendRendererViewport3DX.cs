// Stands in for the HelixToolkit-side viewport that hands Zalvavio.SharpDX's command buckets to the renderer: it names the
// render technique whose effect the buckets' shader commands set.
namespace HelixToolkit.Wpf.SharpDX
{
    public class BackendRendererViewport3DX
    {
        public RenderTechnique RenderTechnique { get; }
    }
}
