/*
 * Commands link to one another through Next to form a chain, and ShouldExecute marks whether a
 * command is to run.
 */
namespace Zalvavio.SharpDX {
    using System;
    using HelixToolkit.Wpf.SharpDX;

    public interface ICommand {
        Boolean ShouldExecute {
            get;
            set;
        }

        ICommand Next {
            get;
            set;
        }

        void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext);
    }
}
