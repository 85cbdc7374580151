// Stands in for HelixToolkit.Wpf.SharpDX's render context, render host, effects manager and render techniques:
// the state a renderer hands to its models each frame; nothing is drawn.
using System.Collections.Generic;
using SharpDX.Direct3D11;

namespace HelixToolkit.Wpf.SharpDX
{
    public class RenderTechnique
    {
    }

    public class EffectsManager
    {
        private readonly Dictionary<RenderTechnique, Effect> _effects = new Dictionary<RenderTechnique, Effect>();

        // No shaders are compiled: a technique's effect exists from the first time it is asked for.
        public Effect GetEffect(RenderTechnique renderTechnique)
        {
            Effect effect;
            if (!_effects.TryGetValue(renderTechnique, out effect))
                _effects[renderTechnique] = effect = new Effect();
            return effect;
        }
    }

    public interface IRenderHost
    {
        EffectsManager EffectsManager { get; }

        RenderTechnique RenderTechnique { get; }
    }

    public interface IRenderMatrices
    {
    }

    public class RenderContext
    {
        public IRenderHost Canvas { get; }

        public DeviceContext DeviceContext { get; }
    }
}
