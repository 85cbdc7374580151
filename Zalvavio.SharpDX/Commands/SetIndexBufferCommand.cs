/*
 * Records an index-buffer binding to run later. When executed, it passes the proxy's buffer, its
 * element format and a starting offset to the backend dispatcher on the device's immediate
 * context.
 */
namespace Zalvavio.SharpDX.Commands {
    using Zalvavio.SharpDX;
    using global::SharpDX.DXGI;
    using HelixToolkit.Wpf.SharpDX;
    using HelixToolkit.Wpf.SharpDX.Utilities;
    using System;

    public class SetIndexBufferCommand : Command {
        public IBufferProxy BufferProxy {
            get;
            set;
        }

        public Format Format {
            get;
            set;
        }

        public Int32 Offset {
            get;
            set;
        }

        #region ICommand Implementation

        public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) {
            // BufferProxy must be set before this runs, because its Buffer is read here at
            // execution time and not when the command is built.
            BackendDispatch.SetIndexBuffer(
                renderContext.DeviceContext.Device.ImmediateContext,
                this.BufferProxy.Buffer,
                this.Format,
                this.Offset);
        }

        #endregion
    }
}
