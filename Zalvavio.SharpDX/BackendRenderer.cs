/*
 * Base for renderers that own a set of render targets and command buckets; subclasses supply
 * Render, while this class empties buckets and resizes targets. A viewport size change routes
 * through the event handler to UpdateRenderTargetsDimensions, which swaps in targets of the new
 * size.
 */
using System.Collections.Generic;
using SharpDX.Direct3D11;
using SharpDX.Mathematics.Interop;
using HelixToolkit.Wpf.SharpDX;

namespace Zalvavio.SharpDX
{
    public abstract class BackendRenderer : IBackendRenderer
    {
        /// <summary>
        /// Both collections start null and must be assigned before ClearCommandBuckets or a resize,
        /// which enumerate them without null checks.
        /// </summary>
        protected IEnumerable<RenderTarget> _renderTargets = null;
        protected IEnumerable<ICommandBucket> _commandBuckets = null;

        public IEnumerable<RenderTarget> RenderTargets { get => _renderTargets; set => _renderTargets = value; }
        public IEnumerable<ICommandBucket> CommandBuckets { get => _commandBuckets; set => _commandBuckets = value; }

        ///
        /// METHODS
        ///
        
        //-> Render
        public abstract void Render(BackendRendererViewport3DX renderer, RenderContext renderContext);
        
        public virtual void ClearCommandBuckets()
        {
            // Each bucket's Clear is called; with a null CommandBuckets the loop throws.
            foreach(var commandBucket in CommandBuckets)
            {
                commandBucket.Clear();
            }
        }

        #region EVENTS
        //-> BackendRenderer_ViewportSizeChanged
        public virtual void BackendRenderer_ViewportSizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Only a Viewport3DX sender whose render context reaches a device gets its targets
            // resized; other senders are ignored.
            var viewport = sender as Viewport3DX;
            if(viewport == null)
                return;
            
            var device = viewport?.RenderContext?.DeviceContext?.Device;
            if(device == null)
                return;

            // Sizes are cast to int, so a width of 800.6 truncates to 800.
            UpdateRenderTargetsDimensions(device,(int)e.NewSize.Width, (int)e.NewSize.Height);
        }
        #endregion

        #region HELPER METHODS
        //-> UpdateRenderTargetsDimensions
        public virtual void UpdateRenderTargetsDimensions(Device newDevice, int newWidth, int newHeight)
        {
            // Targets are rebuilt from each old description with only width and height replaced,
            // so format, mip and bind flags carry over. Each old target's texture is disposed.
            var _newRenderTargets = new List<RenderTarget>();
            foreach(var renderTarget in _renderTargets)
            {
                var renderTargetDescription = renderTarget.Texture2D.Description;
                renderTargetDescription.Width = newWidth;
                renderTargetDescription.Height = newHeight;

                _newRenderTargets.Add(new RenderTarget(newDevice, renderTargetDescription));
                // The new target is created from the old description before the old texture is
                // disposed, since the description is read from it.
                renderTarget.Texture2D.Dispose();
            }

            // Replacing the field swaps the whole collection, so RenderTargets returns the new
            // list from now on.
            _renderTargets = _newRenderTargets;
        }
        #endregion
    }
}
