using Xunit;

// The classes under test keep static state (singletons, files in the base directory).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
