/*
 * Checks the order in which a CommandBucket runs its commands, and the native memory layout of
 * HoverableGeometryModel3DVertex. Step commands append their names to a shared log, and
 * KeyOrderBucket appends a line for every pipeline state check. Render is expected to run
 * pre-commands, then keyed chains in sorted order with a state check before each, then
 * post-commands. Next links a command to the one after it, and ShouldExecute decides whether it
 * runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using HelixToolkit.Wpf.SharpDX;
using SharpDX;
using Xunit;
using Zalvavio.SharpDX;

namespace Zalvavio.Tests
{
    public class SharpDXCommandTests
    {
        private class Step : Command
        {
            private readonly List<string> _log;
            private readonly string _name;

            public Step(List<string> log, string name, bool shouldExecute = true, ICommand next = null)
            {
                _log = log; _name = name; ShouldExecute = shouldExecute; Next = next;
            }

            /// <summary>
            /// The renderer and context are ignored, which is why the tests can pass a null
            /// context.
            /// </summary>
            public override void CallBackendFunction(BackendRendererViewport3DX renderer, RenderContext renderContext) => _log.Add(_name);
        }

        private class KeyOrderBucket : CommandBucket<int>
        {
            public readonly List<string> Log = new List<string>();
            public bool ByKey = true;

            public override void CheckForPipelineStateChanges(BackendRendererViewport3DX renderer, RenderContext renderContext, int previous, int current, bool force = false) =>
                Log.Add($"state {previous}>{current}{(force ? " forced" : "")}");

            /// <summary>
            /// Sorts by key unless ByKey is false, in which case it falls back to the base
            /// ordering.
            /// </summary>
            public override ICollection<KeyValuePair<int, ICommand>> Sort(ICollection<KeyValuePair<int, ICommand>> unorderedCommands) =>
                ByKey ? unorderedCommands.OrderBy(c => c.Key).ToList() : base.Sort(unorderedCommands);
        }

        [Fact]
        public void RenderRunsPreChainsThenSortedStateCheckedChainsThenPostChains()
        {
            var bucket = new KeyOrderBucket();
            var log = bucket.Log;
            bucket.PreCommands = new List<ICommand> { new Step(log, "pre", next: new Step(log, "pre2")) };
            // Keys are inserted as 2, 9, 1 so that sorting becomes visible. "skipped" sits
            // mid-chain, while key 9 has a non-executing head.
            bucket.Commands = new List<KeyValuePair<int, ICommand>>
            {
                new KeyValuePair<int, ICommand>(2, new Step(log, "b", next: new Step(log, "skipped", false, new Step(log, "b2")))),
                new KeyValuePair<int, ICommand>(9, new Step(log, "dropped", false, new Step(log, "dropped2"))),
                new KeyValuePair<int, ICommand>(1, new Step(log, "a")),
            };
            bucket.PostCommands = new List<ICommand> { new Step(log, "post") };

            bucket.Render(new BackendRendererViewport3DX(), null);

            // The first check is forced and starts from the default key 0. Key 9 produces no state
            // line and no output, so a non-executing head drops its whole chain. A mid-chain skip
            // still lets "b2" run.
            Assert.Equal(new[] { "pre", "pre2", "state 0>1 forced", "a", "state 1>2", "b", "b2", "post" }, log);

            // The default Sort keeps insertion order, frame after frame.
            var inserted = new KeyOrderBucket { ByKey = false };
            // Twenty thousand commands held in a LinkedList, replayed over ten frames, must come
            // out in insertion order every time. The state lines are filtered out before
            // comparing.
            inserted.Commands = new LinkedList<KeyValuePair<int, ICommand>>(Enumerable.Range(0, 20000).Select(i => new KeyValuePair<int, ICommand>(i, new Step(inserted.Log, $"c{i}"))));
            for (var frame = 0; frame < 10; frame++)
            {
                inserted.Log.Clear();
                inserted.Render(new BackendRendererViewport3DX(), null);
                Assert.Equal(Enumerable.Range(0, 20000).Select(i => $"c{i}"), inserted.Log.Where(l => !l.StartsWith("state")));
            }
        }

        [Fact]
        public void VertexSizeIsItsMarshalledSizeAndNativeCopyRoundTrips()
        {
            // SizeInBytes must equal the marshalled struct size, or buffers built from it would be
            // misaligned.
            Assert.Equal(HoverableGeometryModel3DVertex.SizeInBytes, Marshal.SizeOf(typeof(HoverableGeometryModel3DVertex)));

            var vertex = new HoverableGeometryModel3DVertex { TexCoord = new Vector2(3, 4), OutlineColor = new Color4(1, 0, 0, 1) };
            BackendDispatch.GetObjectNativePointer(vertex, out var pointer, out var size);
            // The managed copy is taken before the native block is freed, so the asserts below
            // never touch freed memory.
            var copy = Marshal.PtrToStructure<HoverableGeometryModel3DVertex>(pointer);
            BackendDispatch.FreeNativePointerMemory(pointer);

            Assert.Equal(HoverableGeometryModel3DVertex.SizeInBytes, size);
            Assert.Equal(vertex.TexCoord, copy.TexCoord);
            Assert.Equal(vertex.OutlineColor, copy.OutlineColor);
        }
    }
}
