using Xunit;

// The program's singletons (event manager, DAL list, current user) are made on first use and
// shared by the whole process, as in the program itself: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
