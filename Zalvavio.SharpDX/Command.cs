/*
 * Base for a command that runs one backend call and links to a Next command, forming a chain that
 * buckets walk; setting ShouldExecute to false skips a command without unlinking it.
 */
using HelixToolkit.Wpf.SharpDX;

namespace Zalvavio.SharpDX
{
    public abstract class Command : ICommand
    {
        ///
        /// Varaibles
        ///
        private bool _shouldExecute = true;
        private ICommand _next;

        ///
        /// Properties
        ///
        public bool ShouldExecute { get => _shouldExecute; set => _shouldExecute = value; }
        public ICommand Next { get => _next; set => _next = value; }

        ///
        /// Methods
        ///
        public abstract void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext);
    }
}
