using Xunit;

// The framework's services are process-wide: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
