/*
 * Binds a shader resource view to a shader variable found by name. The target is the effect that
 * the canvas effects manager returns for the renderer's current render technique.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX.Direct3D11;
    using HelixToolkit.Wpf.SharpDX;
    using System;

    public class SetShaderProgramResourceVariableValueByNameCommand : Command {
        public String VariableName {
            get;
            set;
        }

        public ShaderResourceView VariableValue {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            // Nothing is bound when the command is built; whichever view VariableValue holds at
            // execution time is the one that reaches the effect.
            BackendDispatch.SetShaderProgramResourceVariableValue(
                renderContext.Canvas.EffectsManager.GetEffect(renderer.RenderTechnique),
                this.VariableName,
                this.VariableValue);
        }

        #endregion
    }
}
