using Xunit;

// The engine stand-in's frame loop, the save connection and the platform bridge are one per process, as on a device:
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TallaZa.Tests
{
    static class TestSetup
    {
        /// <summary>
        /// The game is run in the test host beside the test runner, whose message loop holds a pool thread. LSGameManager
        /// caps the pool at two worker threads, which .NET accepts only where the minimum (the processor count) is no
        /// higher: on a two-core machine the runner and a waiting test would then hold both, and the answers they wait
        /// for would never run. A higher minimum leaves the cap refused, as on a machine with more cores.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void KeepThePoolForTheRunner()
        {
            int workers, ports;
            System.Threading.ThreadPool.GetMinThreads(out workers, out ports);
            System.Threading.ThreadPool.SetMinThreads(System.Math.Max(workers, 8), ports);
        }
    }
}
