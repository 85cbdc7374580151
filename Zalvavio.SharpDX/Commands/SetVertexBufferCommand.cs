/*
 * Binds a vertex buffer when the command executes, passing the proxy's buffer, the size of one
 * vertex and a starting offset to the backend dispatcher on the device's immediate context.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using HelixToolkit.Wpf.SharpDX;
    using System;

    public class SetVertexBufferCommand : Command {
        public HelixToolkit.Wpf.SharpDX.Utilities.IBufferProxy BufferProxy {
            get;
            set;
        }

        /// <summary>
        /// Size of one vertex structure in bytes; for HoverableGeometryModel3DVertex this is its
        /// SizeInBytes, 92.
        /// </summary>
        public Int32 StructureSize {
            get;
            set;
        }

        public Int32 Offset {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            BackendDispatch.SetVertexBuffer(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.BufferProxy.Buffer,
                this.StructureSize,
                this.Offset);
        }

        #endregion
    }
}
