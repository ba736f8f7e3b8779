using System;
using UnityEngine.Profiling;

namespace Nostalgia
{
    /// <summary>
    /// Profiler sample around a using block.
    /// </summary>
    public struct ProfilerScope : IDisposable
    {
        public ProfilerScope(string name)
        {
            Profiler.BeginSample(name);
        }

        public void Dispose()
        {
            Profiler.EndSample();
        }
    }
}
