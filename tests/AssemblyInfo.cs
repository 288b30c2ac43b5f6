using Xunit;

// The tests share process-wide state: the VideoOS stand-in's site, environment variables and registry keys the
// programs they start read, the library's log, and one X connection for the windows. They run one class at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
