using Xunit;

// The add-in keeps static state (licence, culture, open forms): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
