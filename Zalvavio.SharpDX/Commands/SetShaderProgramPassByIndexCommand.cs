/*
 * Selects one pass of an effect technique by its index and applies it through the backend
 * dispatcher on the device's immediate context when the command executes.
 */
namespace Zalvavio.SharpDX.Commands {
    using global::SharpDX.Direct3D11;
    using Zalvavio.SharpDX;
    using HelixToolkit.Wpf.SharpDX;
    using System;

    public class SetShaderProgramPassByIndexCommand : Command {
        public EffectTechnique EffectTechnique {
            get;
            set;
        }

        public Int32 ShaderProgramPassIndex {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            // Unlike the shader variable commands, this takes its technique from the caller
            // instead of looking it up from the renderer, and the pass index is passed on here
            // without any check.
            BackendDispatch.SetShaderProgramPass(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.EffectTechnique,
                this.ShaderProgramPassIndex);
        }

        #endregion

    }
}
