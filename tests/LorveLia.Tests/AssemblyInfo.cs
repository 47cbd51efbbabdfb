using Xunit;

// Tests that create controls share Windows Forms state: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
