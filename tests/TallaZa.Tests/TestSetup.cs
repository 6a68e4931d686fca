using Xunit;

// The engine stand-in's frame loop, the save connection and the platform bridge are one per process, as on a device:
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
