namespace Host.Internal
{
    /// <summary>The steps a <see cref="TestHost"/> runs (<see cref="TestCase"/>), numbered from 1 in the log.</summary>
    public enum TestKind
    {
        InitWorkerProcess,
        RunWithShell,
        RunWithoutShell,
        StartImageManager,
        RestartImageManager,
        ListModules,
    }

    /// <summary>Test steps that the code under test checks for (<see cref="TestCase.IsCurrent"/>).</summary>
    internal static class TestCaseId
    {
        /// <summary>The step that starts a child process (<see cref="ChildProcess.Start"/>): listing the modules.</summary>
        public const TestKind ChildProcessCreation = TestKind.ListModules;
    }
}
