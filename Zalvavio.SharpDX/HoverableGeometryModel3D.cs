using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using SharpDX.Direct3D11;
using System.Collections.Generic;

namespace Zalvavio.SharpDX
{
    /// <summary>
    /// A display model the mouse can hover and select: its polygons (Poly), filled when
    /// triangulated. It builds no buffers, is never hit and draws nothing; the scene keeps it as
    /// state only.
    /// </summary>
    public class HoverableGeometryModel3D : ExposedMaterialGeometryModel3D
    {
        protected override RasterizerState CreateRasterState() => null;

        protected override void OnCreateGeometryBuffers() { }

        protected override bool OnHitTest(IRenderMatrices context, Ray rayWS, ref List<HitTestResult> hits) => false;

        protected override void OnRender(RenderContext context) { }
    }
}
