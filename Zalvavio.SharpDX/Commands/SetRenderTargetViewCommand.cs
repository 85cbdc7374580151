/*
 * Binds a render target view together with a depth stencil view through the backend dispatcher on
 * the device's immediate context when the command executes.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX.Direct3D11;
    using HelixToolkit.Wpf.SharpDX;

    public class SetRenderTargetViewCommand : Command {
        /// <summary>
        /// These are public fields, not properties; both views are passed on as they stand when the
        /// command runs.
        /// </summary>
        public RenderTargetView renderTargetView;

        public DepthStencilView depthStencilView;

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            BackendDispatch.SetRenderTargets(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.renderTargetView,
                this.depthStencilView);
        }

        #endregion
    }
}
