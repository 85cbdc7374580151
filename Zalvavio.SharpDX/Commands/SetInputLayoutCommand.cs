/*
 * Holds an input layout and, when executed, hands it to the backend dispatcher for the immediate
 * context of the render context's device; the renderer argument is not used.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX.Direct3D11;
    using HelixToolkit.Wpf.SharpDX;

    public class SetInputLayoutCommand : Command {
        public InputLayout InputLayout {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            BackendDispatch.SetInputLayout(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.InputLayout);
        }

        #endregion
    }
}
