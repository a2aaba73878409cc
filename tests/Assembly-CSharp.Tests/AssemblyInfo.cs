using Xunit;

// The engine stand-in is static (objects, clock, PlayerPrefs), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
