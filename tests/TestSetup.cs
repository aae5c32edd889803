using Xunit;

// The engine, Rewired's core and the game keep static state, as they do in the program: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
