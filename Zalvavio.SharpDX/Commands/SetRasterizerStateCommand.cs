/*
 * Carries a rasterizer state object, which is bound through the backend dispatcher on the
 * immediate context of the device reached through the render context when the command runs.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX.Direct3D11;
    using HelixToolkit.Wpf.SharpDX;

    public class SetRasterizerStateCommand : Command {
        public RasterizerState RasterizerState {
            get;
            set;
        }

        #region ICommand Members

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            BackendDispatch.SetRasterizerState(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.RasterizerState
            );
        }

        #endregion
    }
}
