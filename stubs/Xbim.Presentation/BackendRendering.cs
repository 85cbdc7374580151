// Stands in for the presentation library's back-end renderers (subclasses of Zalvavio.SharpDX's BackendRenderer): the 3D
// scene's, taking the counts of its opaque, translucent and space fragments and the background gradient, and the
// blueprint's. Nothing here asks them for a frame, so they keep nothing and draw nothing.
using HelixToolkit.Wpf.SharpDX;
using Zalvavio.SharpDX;

namespace Xbim.Presentation.BackendRendering
{
    public class IfcSceneBackendRenderer : BackendRenderer
    {
        public IfcSceneBackendRenderer(int nonTranslucidProductFragmentsCount, int translucidProductFragmentsCount, int ifcSpaceFragmentsCount)
        {
        }

        public void SetGradientColors(SharpDX.Color gradientColor1, SharpDX.Color gradientColor2)
        {
        }

        public override void Render(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
        }
    }

    public class BlueprintBackendRenderer : BackendRenderer
    {
        public BlueprintBackendRenderer(int blueprintProductFragmentsCount)
        {
        }

        public override void Render(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
        }
    }
}
