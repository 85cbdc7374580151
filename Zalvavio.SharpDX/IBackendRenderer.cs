/*
 * Describes a renderer that holds render targets and command buckets, renders with a viewport and
 * a render context, clears its buckets and resizes its targets.
 */
namespace Zalvavio.SharpDX {
    using Zalvavio.SharpDX.Commands;
    using global::SharpDX.Direct3D11;
    using System;
    using System.Collections.Generic;
    using HelixToolkit.Wpf.SharpDX;
    using System.Windows;

    public interface IBackendRenderer {
        IEnumerable<RenderTarget> RenderTargets {
            get;
            set;
        }

        IEnumerable<ICommandBucket> CommandBuckets {
            get;
            set;
        }

        void Render(BackendRendererViewport3DX renderer, RenderContext renderContext);
        void ClearCommandBuckets();
        /// <summary>
        /// Has the shape of a WPF SizeChanged handler so it can be attached to that event directly;
        /// UpdateRenderTargetsDimensions instead takes the device and the new size explicitly.
        /// </summary>
        void BackendRenderer_ViewportSizeChanged(Object sender, SizeChangedEventArgs e);
        void UpdateRenderTargetsDimensions(Device newDevice, Int32 newWidth, Int32 newHeight);
    }
}
