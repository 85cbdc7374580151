/*
 * Static wrappers that send each rendering step to a SharpDX Direct3D11 device context or effect:
 * pipeline state, vertex and index buffers, effect variables, effect passes, draws, and render
 * targets. Nothing is kept between calls, so each method only changes the context or effect it is
 * given. Values of arbitrary type reach an effect variable through a round trip:
 * GetObjectNativePointer copies them to unmanaged memory, SetRawValue writes those bytes, and
 * FreeNativePointerMemory releases the block. Typed overloads for matrices, resources and bools
 * skip that round trip and use the effect variable's typed views.
 */
using System;
using System.Runtime.InteropServices;


using SharpDX;
using SharpDX.DXGI;
using SharpDX.Direct3D11;
using SharpDX.Direct3D;
using SharpDX.Mathematics.Interop;

using HelixToolkit.Wpf.SharpDX;
using Buffer = SharpDX.Direct3D11.Buffer;

namespace Zalvavio.SharpDX
{
    public static class BackendDispatch
    {
        public static void SetPrimitiveTopology(DeviceContext deviceContext, PrimitiveTopology primitiveTopology)
        {
            deviceContext.InputAssembler.PrimitiveTopology = primitiveTopology;
        }

        public static void SetRasterizerState(DeviceContext deviceContext, RasterizerState rasterizerState)
        {
            deviceContext.Rasterizer.State = rasterizerState;
        }

        public static void SetInputLayout(DeviceContext deviceContext, InputLayout inputLayout)
        {
            deviceContext.InputAssembler.InputLayout = inputLayout;
        }

        public static void SetVertexBuffer(DeviceContext deviceContext, Buffer buffer, int stride, int offset)
        {
            // Only input slot 0 is bound, replacing what was there; stride is bytes per vertex and
            // offset is bytes to the first vertex, so interleaved position and color floats give a
            // stride of 28.
            deviceContext.InputAssembler.SetVertexBuffers(0, new VertexBufferBinding(buffer, stride, offset));
        }

        public static void SetIndexBuffer(DeviceContext deviceContext, Buffer buffer, Format format, int offset)
        {
            deviceContext.InputAssembler.SetIndexBuffer(buffer, format, offset);
        }

        /// <summary>
        /// variableValue must be a boxed struct that Marshal can lay out; a Vector4, for example,
        /// gives 16 bytes, and all 16 are written from the start of the named variable.
        /// </summary>
        public static void SetShaderProgramVariableValue(Effect effect, string variableName, object variableValue)
        {
            IntPtr nativePointer;
            int nativePointerSize;

            GetObjectNativePointer(variableValue, out nativePointer, out nativePointerSize);

            effect.GetVariableByName(variableName).SetRawValue(nativePointer, 0, nativePointerSize);
            
            // The unmanaged copy is released here because SetRawValue has already copied the bytes
            // into the effect.
            FreeNativePointerMemory(nativePointer);
        }

        public static void SetShaderProgramMatrixVariableValue(Effect effect, string variableName, Matrix variableValue)
        {
            // The matrix goes by ref to a local copy of the parameter, so the caller's value is
            // not changed.
            effect.GetVariableByName(variableName).AsMatrix().SetMatrix(ref variableValue);
        }

        public static void SetShaderProgramResourceVariableValue(Effect effect, string variableName, ShaderResourceView variableValue)
        {
            effect.GetVariableByName(variableName).AsShaderResource().SetResource(variableValue);
        }

        public static void SetShaderProgramBoolVariableValue(Effect effect,string variableName, bool variableValue)
        {
            effect.GetVariableByName(variableName).AsScalar().Set(variableValue);
        }

        public static void SetShaderProgramVariableValue(Effect effect, int variableIndex, object variableValue)
        {
            IntPtr nativePointer;
            int nativePointerSize;

            GetObjectNativePointer(variableValue, out nativePointer, out nativePointerSize);

            // Index lookup follows the effect's variable order, so the same value can go to a
            // variable whose name is not known.
            effect.GetVariableByIndex(variableIndex).SetRawValue(nativePointer, 0, nativePointerSize);
            
            FreeNativePointerMemory(nativePointer);
        }

        public static void SetShaderProgramMatrixVariableValue(Effect effect, int variableIndex, Matrix variableValue)
        {
            effect.GetVariableByIndex(variableIndex).AsMatrix().SetMatrix(ref variableValue);
        }

        public static void SetShaderProgramBoolVariableValue(Effect effect, int variableIndex, bool variableValue)
        {
            effect.GetVariableByIndex(variableIndex).AsScalar().Set(variableValue);
        }


        public static void SetShaderProgramPass(RenderContext renderContext, string effectTechniqueName, string passName)
        {
            // The effect is looked up again on every call from the canvas's current render
            // technique, and the pass is applied to the device's immediate context, not to
            // renderContext.DeviceContext itself.
            renderContext.Canvas.EffectsManager.GetEffect(renderContext.Canvas.RenderTechnique).GetTechniqueByName(effectTechniqueName).GetPassByName(passName).Apply(renderContext.DeviceContext.Device.ImmediateContext);
        }

        public static void SetShaderProgramPass(RenderContext renderContext, string effectTechniqueName, int passIndex)
        {
            renderContext.Canvas.EffectsManager.GetEffect(renderContext.Canvas.RenderTechnique).GetTechniqueByName(effectTechniqueName).GetPassByIndex(passIndex).Apply(renderContext.DeviceContext.Device.ImmediateContext);
        }

        public static void SetShaderProgramPass(DeviceContext deviceContext, EffectTechnique effectTechnique, string passName)
        {
            effectTechnique.GetPassByName(passName).Apply(deviceContext);
        }

        public static void SetShaderProgramPass(DeviceContext deviceContext, EffectTechnique effectTechnique, int passIndex)
        {
            // The null-conditional makes a null technique a no-op, whereas the name overload above
            // throws NullReferenceException on null.
            effectTechnique?.GetPassByIndex(passIndex).Apply(deviceContext);
        }

        public static void Draw(DeviceContext deviceContext, int vertexCount, int startVertexLocation)
        {
            deviceContext.Draw(vertexCount, startVertexLocation);
        }

        public static void DrawIndexed(DeviceContext deviceContext, int indexCount, int startIndexLocation, int startVertexLocation)
        {
            deviceContext.DrawIndexed(indexCount, startIndexLocation, startVertexLocation);
        }

        public static void SetRenderTargets(DeviceContext deviceContext, RenderTargetView renderTarget, DepthStencilView depthStencilView = null)
        {
            // With a depth view, depth and color are bound together; without one, only the color
            // target is bound and no depth view is set.
            if(depthStencilView != null)
                deviceContext.OutputMerger.SetTargets(depthStencilView, renderTarget);
            else
                deviceContext.OutputMerger.SetTargets(renderTarget);
        }

        public static void ClearRenderTargetView(DeviceContext deviceContext, RenderTargetView renderTargetView, RawColor4 color)
        {
            deviceContext.ClearRenderTargetView(renderTargetView, color);
        }

        #region GENERIC HELPER METHODS
        public static bool GetObjectNativePointer(object variableValue, out IntPtr variableValueNativePointer, out int variableSize)
        {
            // Marshal.SizeOf gives the unmanaged layout size, which can differ from the managed
            // size, and it throws for null.
            variableSize = Marshal.SizeOf(variableValue);
            
            variableValueNativePointer = Marshal.AllocHGlobal(variableSize);
            // false is passed because the freshly allocated block holds no earlier structure to
            // free.
            Marshal.StructureToPtr(variableValue, variableValueNativePointer, false);

            // The result is always true; any failure shows up as an exception from Marshal.
            return true;
        }

        public static void FreeNativePointerMemory(IntPtr nativePointer)
        {
            // The pointer must come from AllocHGlobal, as in GetObjectNativePointer, and must be
            // freed exactly once.
            Marshal.FreeHGlobal(nativePointer);
        }
        #endregion
    }
}
