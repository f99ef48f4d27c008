using Xunit;

// The engine stand-in, the IoC container and the HTTP settings are process-wide, as in the game.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
