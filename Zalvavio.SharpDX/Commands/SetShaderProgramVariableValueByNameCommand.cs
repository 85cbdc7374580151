/*
 * Writes a value of any type into a named shader variable of the effect that matches the
 * renderer's current technique at execution time.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using HelixToolkit.Wpf.SharpDX;
    using System;

    public class SetShaderProgramVariableValueByNameCommand : Command {
        public String VariableName {
            get;
            set;
        }

        /// <summary>
        /// The value is typed only as Object, so this class does no conversion or type check; the
        /// dispatcher receives the value as it is.
        /// </summary>
        public Object VariableValue {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            BackendDispatch.SetShaderProgramVariableValue(
                renderContext.Canvas.EffectsManager.GetEffect(renderer.RenderTechnique),
                this.VariableName,
                this.VariableValue);
        }
        #endregion
    }
}
