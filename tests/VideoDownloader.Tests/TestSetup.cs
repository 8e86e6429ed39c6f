// The tests share the current user's registry and static seams (the statistics HttpClient,
// ApplicationSettings.Instance), so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
