// Stands in for HelixToolkit.Wpf.SharpDX's scene models (GeometryModel3D, MaterialGeometryModel3D), their hit test
// result and effect variable groups: the state and overridable steps a model has; nothing is drawn.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using SharpDX;
using SharpDX.Direct3D11;
using HelixToolkit.Wpf.SharpDX.Utilities;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>
    /// Empty here; HelixToolkit's hit test result carries the distance, point and model of a hit.
    /// </summary>
    public class HitTestResult
    {
    }

    public class EffectMaterialVariables
    {
    }

    public class EffectTransformVariables
    {
    }

    public abstract class GeometryModel3D : DependencyObject
    {
        public static readonly DependencyProperty TransformProperty =
            DependencyProperty.Register("Transform", typeof(Transform3D), typeof(GeometryModel3D), new PropertyMetadata(Transform3D.Identity));

        protected bool hasInstances;
        protected EffectTechnique effectTechnique;
        protected InputLayout vertexLayout;
        protected EffectTransformVariables EffectTransforms;

        protected RasterizerState RasterState { get; set; }

        public abstract IBufferProxy VertexBuffer { get; }

        public abstract IBufferProxy IndexBuffer { get; }

        protected abstract RasterizerState CreateRasterState();

        protected abstract void OnCreateGeometryBuffers();

        protected abstract bool OnHitTest(IRenderMatrices context, Ray rayWS, ref List<HitTestResult> hits);

        protected abstract void OnRender(RenderContext context);
    }

    public abstract class MaterialGeometryModel3D : GeometryModel3D
    {
        protected bool hasShadowMap;
        protected EffectMaterialVariables effectMaterial;
    }
}
