using Xunit;

// The engine stand-in has one scene per process, as Unity has: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
