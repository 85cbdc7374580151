/*
 * Stores a primitive topology and, when executed, sets it through the backend dispatcher on the
 * device's immediate context, so later draws read their vertices with that topology.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX.Direct3D;
    using HelixToolkit.Wpf.SharpDX;

    public class SetPrimitiveTopologyCommand : Command {
        public PrimitiveTopology PrimitiveTopology {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            BackendDispatch.SetPrimitiveTopology(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.PrimitiveTopology
            );
        }

        #endregion
    }
}
