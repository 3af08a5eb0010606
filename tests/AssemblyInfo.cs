using Xunit;

// The engine stand-in is static: one program runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
