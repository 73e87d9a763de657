// The add-in and the client share fixed UDP ports and the add-in's static state: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
