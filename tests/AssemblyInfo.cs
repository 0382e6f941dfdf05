using Xunit;

// Test classes that protect a password share Mono's per-user key store; the first run creates its key,
// and two classes creating it at once would each read data protected under the other's key.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
