// Stands in for the presentation library's back-end renderers (subclasses of 007's BackendRenderer): the 3D
// scene's, sized for its opaque, translucent and space fragments and holding the background gradient, and the
// blueprint's. A frame runs the command buckets it was given; nothing else is drawn.
using System.Linq;
using HelixToolkit.Wpf.SharpDX;
using Zalvavio.SharpDX;

namespace Xbim.Presentation.BackendRendering
{
    public class IfcSceneBackendRenderer : BackendRenderer
    {
        private readonly int _nonTranslucidProductFragmentsCount;
        private readonly int _translucidProductFragmentsCount;
        private readonly int _ifcSpaceFragmentsCount;
        private SharpDX.Color _gradientColor1;
        private SharpDX.Color _gradientColor2;

        public IfcSceneBackendRenderer(int nonTranslucidProductFragmentsCount, int translucidProductFragmentsCount, int ifcSpaceFragmentsCount)
        {
            _nonTranslucidProductFragmentsCount = nonTranslucidProductFragmentsCount;
            _translucidProductFragmentsCount = translucidProductFragmentsCount;
            _ifcSpaceFragmentsCount = ifcSpaceFragmentsCount;
        }

        public void SetGradientColors(SharpDX.Color gradientColor1, SharpDX.Color gradientColor2)
        {
            _gradientColor1 = gradientColor1;
            _gradientColor2 = gradientColor2;
        }

        public override void Render(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
            foreach (var commandBucket in CommandBuckets ?? Enumerable.Empty<ICommandBucket>())
                commandBucket.Render(renderer, renderContext);
        }
    }

    public class BlueprintBackendRenderer : BackendRenderer
    {
        private readonly int _blueprintProductFragmentsCount;

        public BlueprintBackendRenderer(int blueprintProductFragmentsCount)
        {
            _blueprintProductFragmentsCount = blueprintProductFragmentsCount;
        }

        public override void Render(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
            foreach (var commandBucket in CommandBuckets ?? Enumerable.Empty<ICommandBucket>())
                commandBucket.Render(renderer, renderContext);
        }
    }
}
