using Xunit;

// The engine stand-in is one set of static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
