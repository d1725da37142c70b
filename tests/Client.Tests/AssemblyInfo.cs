using Xunit;

// The Landanex tests share the TV port 9898 and TvCommandSender's one instance.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
