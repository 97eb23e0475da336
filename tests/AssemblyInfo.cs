using Xunit;

// The engine stand-in keeps one world in static state, as Unity does: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
