/*
 * Writes a Boolean into a named shader variable when the command executes.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using HelixToolkit.Wpf.SharpDX;
    using System;

    public class SetShaderProgramBoolVariableValueByNameCommand : Command {
        public String VariableName {
            get;
            set;
        }

        public Boolean VariableValue {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            // Each time this runs, the target effect is fetched from the canvas effects manager
            // using the renderer's current RenderTechnique, so one command can update different
            // effects as the technique changes.
            BackendDispatch.SetShaderProgramBoolVariableValue(
                renderContext.Canvas.EffectsManager.GetEffect(renderer.RenderTechnique),
                this.VariableName,
                this.VariableValue);
        }

        #endregion
    }
}
