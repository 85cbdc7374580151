/*
 * Writes a matrix into a shader variable chosen by name when the command executes, on whichever
 * effect matches the renderer's technique at that moment.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX;
    using HelixToolkit.Wpf.SharpDX;
    using System;

    public class SetShaderMatrixVariableValueCommand : Command {
        public String VariableName {
            get;
            set;
        }

        public Matrix VariableValue {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            // The effect is looked up on every execution and not cached, so changing the
            // renderer's RenderTechnique changes which effect receives the value.
            BackendDispatch.SetShaderProgramMatrixVariableValue(
                renderContext.Canvas.EffectsManager.GetEffect(renderer.RenderTechnique),
                this.VariableName,
                this.VariableValue);
        }

        #endregion
    }
}
