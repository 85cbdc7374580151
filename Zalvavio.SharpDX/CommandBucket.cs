/*
 * Holds commands keyed by a pipeline state of type T and runs them in three phases: pre-commands,
 * state-keyed commands, then post-commands. Each entry is the head of a chain walked through Next.
 * Before each keyed chain, CheckForPipelineStateChanges receives the previous and current keys, so
 * a subclass can apply only the state that differs. Sort decides the order in which keys, and thus
 * state changes, occur.
 */
using System.Linq;
using System.Collections.Generic;

using HelixToolkit.Wpf.SharpDX;

namespace Zalvavio.SharpDX
{
    public abstract class CommandBucket<T> : ICommandBucket<T>
    {
        ///
        /// Variables
        ///
        protected ICollection<KeyValuePair<T,ICommand>> _commands;
        protected ICollection<ICommand> _pre_commands;
        protected ICollection<ICommand> _post_commands;
        public string DebugName = "";

        ///
        /// Properties
        ///
        public ICollection<KeyValuePair<T,ICommand>> Commands { get => _commands; set => _commands = value; }
        public ICollection<ICommand> PreCommands { get => _pre_commands; set => _pre_commands = value; }
        public ICollection<ICommand> PostCommands { get => _post_commands; set => _post_commands = value; }

        ///
        /// Methods
        ///
        public abstract void CheckForPipelineStateChanges(BackendRendererViewport3DX renderer, RenderContext renderContext, T previousCommandPipelineState, T currentCommandPipelineState, bool forceChangeOnAllPipelineStates = false);

        public virtual ICollection<KeyValuePair<T,ICommand>> Sort(ICollection<KeyValuePair<T,ICommand>> unorderedCommands)
        {
            // The default keeps insertion order; an override changes which key pairs reach
            // CheckForPipelineStateChanges.
            return unorderedCommands;
        }

        public virtual void Clear()
        {
            // Only the keyed commands are removed; pre and post commands stay until
            // ClearPreCommands or ClearPostCommands is called.
            _commands.Clear();
        }

        public void ClearPreCommands()
        {
            _pre_commands.Clear();
        }
        public void ClearPostCommands()
        {
            _post_commands.Clear();
        }

        protected virtual void PreRender(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
            if(_pre_commands == null)
                return;

            if(!_pre_commands.Any())
                return;

            ICommand currentCommand = null;
            foreach (var command in _pre_commands)
            {
                currentCommand = command;
                while(currentCommand != null)
                {
                    // A skipped command still passes control to its Next, so the rest of the chain
                    // runs.
                    if(currentCommand.ShouldExecute)
                        currentCommand.CallBackendFunction(renderer, renderContext);
                    currentCommand = currentCommand.Next;
                }
            }
        }
        
        protected virtual void PostRender(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
            if(_post_commands == null)
                return;

            if(!_post_commands.Any())
                return;

            ICommand currentCommand = null;
            foreach (var command in _post_commands)
            {
                currentCommand = command;
                while(currentCommand != null)
                {
                    if(currentCommand.ShouldExecute)
                        currentCommand.CallBackendFunction(renderer, renderContext);
                    currentCommand = currentCommand.Next;
                }
            }
        }

        public void Render(BackendRendererViewport3DX renderer, RenderContext renderContext)
        {
            #region COMMANDS
            PreRender(renderer, renderContext);
            
            // Post-commands still run when there are no keyed commands.
            if(_commands == null)
            {
                PostRender(renderer, renderContext);
                return;
            }

            if(!_commands.Any())
            {
                PostRender(renderer, renderContext);
                return;
            }

            // firstCommand forces every state to be applied on the first entry, since
            // previousState is only default(T) then; for keys A, A, B the calls are (default, A,
            // true), (A, A, false) and (A, B, false).
            bool firstCommand = true;
            T previousState = default(T);
            T currentState = default(T);
            ICommand currentCommand = null;
            // Heads that are null or whose ShouldExecute is false are dropped with their whole
            // chain. AsOrdered keeps source order, so Sort receives the commands as inserted.
            foreach (var command in Sort(_commands.AsParallel().AsOrdered().Where(c => c.Value != null).Where(c => c.Value.ShouldExecute).ToList()))
            {
                currentState = command.Key;
                currentCommand = command.Value;

                CheckForPipelineStateChanges(renderer, renderContext, previousState, currentState, firstCommand);
                firstCommand = false;

                while(currentCommand != null)
                {
                    // Heads are already filtered, but later links are checked one by one, and a
                    // skipped link does not end its chain.
                    if(currentCommand.ShouldExecute)
                        currentCommand.CallBackendFunction(renderer, renderContext);
                    currentCommand = currentCommand.Next;
                }

                previousState = currentState;
            }
            #endregion

            PostRender(renderer, renderContext);
        }
    }
}
