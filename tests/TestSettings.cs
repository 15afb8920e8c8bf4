using Xunit;

// ProcessManager.CancelAll stops every translation of the process, so no two tests run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
