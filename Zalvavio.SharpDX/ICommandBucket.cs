namespace Zalvavio.SharpDX {
    using HelixToolkit.Wpf.SharpDX;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Groups commands so they can be cleared and rendered as a unit.
    /// </summary>
    public interface ICommandBucket {
        void Clear();

        void Render(BackendRendererViewport3DX renderer, RenderContext renderContext);
    }

    /// <summary>
    /// The device state sort buckets unordered commands based on their device render state before rendering them.
    /// If commands share the same device render state during the sorting process then said commands are order depth front to back.
    /// Commands with the lowest depth are rendered first.
    /// </summary>
    ///
    /// <remarks>
    /// Code referenced from 'terathon.com':
    /// http://www.terathon.com/gdc14_lengyel.pdf
    /// Page 44
    /// </remarks>
    public interface ICommandBucket<T> : ICommandBucket {
        ICollection<KeyValuePair<T, ICommand>> Commands {
            get;
            set;
        }

        /// <summary>
        /// Orders commands by pipeline state key so that neighbours share state.
        /// </summary>
        ICollection<KeyValuePair<T, ICommand>> Sort(ICollection<KeyValuePair<T, ICommand>> unorderedCommands);

        /// <summary>
        /// Compares the previous and current keys and reapplies only the state that changed, unless
        /// forced to reapply everything, as on the first command.
        /// </summary>
        void CheckForPipelineStateChanges(BackendRendererViewport3DX renderer, RenderContext renderContext, T previousCommandPipelineState, T currentCommandPipelineState, Boolean forceChangeOnAllPipelineStates = false);
    }
}
