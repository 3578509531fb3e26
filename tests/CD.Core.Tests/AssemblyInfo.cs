using Xunit;

// The console programs run through their Main in this process and share its console and trace listeners.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
