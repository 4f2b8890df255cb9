using Xunit;

// The engine stand-in holds one scene and one frame loop, as Unity does: tests that use it run one
// at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// Each test starts at local noon, far from the midnight that begins a town's next day.
[assembly: Tests.LocalNoon]
