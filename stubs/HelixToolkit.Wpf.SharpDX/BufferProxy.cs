// Stands in for HelixToolkit.Wpf.SharpDX.Utilities' buffer proxies: a Direct3D buffer with its element size and use.
using SharpDX.Direct3D11;

namespace HelixToolkit.Wpf.SharpDX.Utilities
{
    public interface IBufferProxy
    {
        Buffer Buffer { get; }
    }

    public class ImmutableBufferProxy<T> : IBufferProxy where T : struct
    {
        public ImmutableBufferProxy(int structureSize, BindFlags bindFlags)
        {
        }

        public Buffer Buffer { get; }
    }
}
