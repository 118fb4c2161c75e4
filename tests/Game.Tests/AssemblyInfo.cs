using Xunit;

// The engine stand-in has one scene per process, as Unity has: the test classes that boot it in this process are one
// collection ("Engine") and run one at a time; the others start the Player as a process of its own and run beside them.
[assembly: CollectionBehavior(CollectionBehavior.CollectionPerClass)]
