/*
 * The MKS tasks are run in process through a recording IBuildEngine, with si found on PATH and
 * pointed at a repository folder owned by the test. The tests check the logged messages, errors,
 * output properties and files on disk. xUnit makes a new instance for each test, so each test gets
 * a fresh temp folder as both its current folder and its SI_STUB_REPOSITORY, and Dispose puts the
 * folder back and deletes it. One test runs msbuild itself on the example project in a child
 * process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;
using Xunit;

// Each test points the process's current folder and SI_STUB_REPOSITORY at a folder of its own.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MSBuild.MKS.Tasks.Tests
{
    public sealed class MksTasksTests : IDisposable
    {
        static readonly string SiFolder = Metadata("SiFolder");
        /// <summary>
        /// Field initializers run before the constructor, so this folder exists by the time the
        /// constructor uses it.
        /// </summary>
        readonly string work = Directory.CreateTempSubdirectory("mks-tasks").FullName;
        readonly string previousFolder = Directory.GetCurrentDirectory();
        readonly Engine engine = new Engine();

        static MksTasksTests()
        {
            // Prepending puts this si ahead of any other on PATH; the static constructor runs once
            // for all the tests.
            Environment.SetEnvironmentVariable("PATH", SiFolder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public MksTasksTests()
        {
            // The variable is process-wide and inherited by every si process that the tasks start.
            Environment.SetEnvironmentVariable("SI_STUB_REPOSITORY", Path.Combine(work, "repository"));
            Directory.SetCurrentDirectory(work);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousFolder);
            Directory.Delete(work, true);
        }

        [Fact]
        public void ConnectIsEndedByDisconnectAndByExit()
        {
            Connect();
            Assert.True(Run(new Disconnect()));
            Assert.Contains("Connected to mks.test:7001 as builder", engine.Messages);
            Assert.Contains("Disconnected from mks.test:7001", engine.Messages);
            // With the connection gone, creating a package and disconnecting again must both fail.
            Assert.False(Run(NewPackageTask()));
            Assert.False(Run(new Disconnect()));

            Connect();
            Assert.True(Run(new Exit()));
            Assert.Contains("Client shut down", engine.Messages);
            // Exit drops the connection just as disconnect does.
            Assert.False(Run(NewPackageTask()));
        }

        [Fact]
        public void CreateChangePackageOutputsTheNewPackagesID()
        {
            Connect();
            // Ids count packages per issue, so two packages for issue 42 get 1 and 2.
            Assert.Equal("42:1", NewPackage());
            Assert.Equal("42:2", NewPackage());
        }

        [Fact]
        public void CheckoutLocksTheMembersToThePackage()
        {
            // The space in the name checks that the file argument reaches si as one operand.
            var package = Import("a b.txt");
            Assert.True(Run(new Checkout { ChangePackageID = package, Files = Items("a b.txt") }));
            Assert.Contains($"Check Out: a b.txt. MKS Response: Checked out revision 1.1, locked by {package}", engine.Messages);

            // The member is still locked by the first package, so a second package cannot check it
            // out.
            Assert.False(Run(new Checkout { ChangePackageID = NewPackage(), Files = Items("a b.txt") }));
        }

        [Fact]
        public void CheckinGivesANewRevision()
        {
            var package = Import("a b.txt");
            Assert.True(Run(new Checkin { ChangePackageID = package, CheckinComments = "c", Files = Items("a b.txt") }));
            Assert.Contains("Check In: a b.txt. MKS Response: Checked in revision 1.2", engine.Messages);
        }

        [Fact]
        public void AddMakesMembersOfTwoFiles()
        {
            Import("a.txt", "b c.txt");
            Assert.Contains($"Add Item: a.txt added to {Path.GetFullPath("a.txt")}", engine.Messages);
            Assert.Contains($"Add Item: b c.txt added to {Path.GetFullPath("b c.txt")}", engine.Messages);
        }

        [Fact]
        public void DetermineNewFilesReturnsOnlyTheFilesNotKnownBefore()
        {
            // NewFiles keeps the order of Files and drops those in OriginalFiles.
            var task = new DetermineNewFiles { Files = Items("a.txt", "b.txt", "c.txt"), OriginalFiles = Items("b.txt") };
            Assert.True(Run(task));
            Assert.Equal(new[] { "a.txt", "c.txt" }, task.NewFiles.Select(f => f.ItemSpec));

            // The order of OriginalFiles does not matter.
            task.OriginalFiles = Items("c.txt", "a.txt", "b.txt");
            Assert.True(Run(task));
            Assert.Empty(task.NewFiles);
        }

        [Fact]
        public void CloseChangePackageReleasesItsLocks()
        {
            var package = Import("a.txt");
            Assert.True(Run(new Checkout { ChangePackageID = package, Files = Items("a.txt") }));
            Assert.True(Run(new CloseChangePackage { ChangePackageID = package }));
            Assert.Contains($"Close Change Package: {package}. MKS Response: Closed change package {package}, released 1 locks", engine.Messages);

            // Closing released the lock, so a new package can now check the member out.
            Assert.True(Run(new Checkout { ChangePackageID = NewPackage(), Files = Items("a.txt") }));
        }

        [Fact]
        public void ACommandOnAClosedPackageFailsThroughItsExitCode()
        {
            var package = Import("a.txt");
            Assert.True(Run(new CloseChangePackage { ChangePackageID = package }));
            Assert.False(Run(new Checkin { ChangePackageID = package, CheckinComments = "c", Files = Items("a.txt") }));
            // The error names the exception type raised by the failing si exit code.
            Assert.Contains("Exception during Checkin procedure: MksCommandException", engine.Errors);
        }

        [Fact]
        public void ResyncRestoresAChangedFileFromItsLatestRevision()
        {
            Import("a.txt");
            File.WriteAllText("a.txt", "local change");
            // Resync rewrites the file from the revision added by Import, undoing the local write.
            Assert.True(Run(new Resync { Timeout = 60000 }));
            Assert.Equal("a.txt content", File.ReadAllText("a.txt"));
        }

        [Fact]
        public void ResyncFailsThroughTheTimeoutWhenTheClientRunsLonger()
        {
            Connect();
            // A timeout of 1 is too short for the client process to finish, so the task must
            // report TaskTimeoutException.
            Assert.False(Run(new Resync { Timeout = 1 }));
            Assert.Contains("Exception during Resync procedure: TaskTimeoutException", engine.Errors);
        }

        [Fact]
        public void TheExampleReleaseBuildRunsTheRegisteredTasks()
        {
            // Normal verbosity makes the task messages appear on standard output.
            var msbuild = new ProcessStartInfo("dotnet", $"msbuild \"{Metadata("Example")}\" -v:n -nologo") { RedirectStandardOutput = true };
            // The child inherits PATH from the static constructor; only the repository folder is
            // set here.
            msbuild.Environment["SI_STUB_REPOSITORY"] = Path.Combine(work, "repository");
            using var process = Process.Start(msbuild);
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();

            Assert.True(process.ExitCode == 0, output);
            Assert.Contains("Add Item: files/Release.txt added to", output);
            // Because the repository starts empty, "1234:2" means the example build made two
            // packages for issue 1234.
            Assert.Contains("Close Change Package: 1234:2. MKS Response: Closed change package 1234:2, released 2 locks", output);
            Assert.Contains("Release.txt: resynchronized to revision 1.1", output);
        }

        void Connect() =>
            Assert.True(Run(new Connect { Hostname = "mks.test", HostPort = "7001", UserName = "builder", Password = "secret" }));

        CreateChangePackage NewPackageTask() =>
            new CreateChangePackage { TaskID = "42", ChangePackageSummary = "summary", ChangePackageDescription = "description" };

        string NewPackage()
        {
            var task = NewPackageTask();
            Assert.True(Run(task));
            // The output property is read only after Execute has filled it.
            return task.ChangePackageID;
        }

        // Connects, then adds the files, each holding "<name> content", under a new package.
        string Import(params string[] files)
        {
            Connect();
            var package = NewPackage();
            foreach (var file in files)
            {
                File.WriteAllText(file, file + " content");
            }
            Assert.True(Run(new Add { ChangePackageID = package, CheckinComments = "import", Files = Items(files) }));
            return package;
        }

        bool Run(ITask task)
        {
            // One engine serves all the tasks in a test, so Messages and Errors build up across
            // every Run.
            task.BuildEngine = engine;
            return task.Execute();
        }

        static ITaskItem[] Items(params string[] specs) => specs.Select(s => (ITaskItem)new TaskItem(s)).ToArray();

        /// <summary>
        /// Single throws if the key is missing or repeated.
        /// </summary>
        static string Metadata(string key) =>
            typeof(MksTasksTests).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == key).Value;

        /// <summary>
        /// The engine keeps messages and errors and drops warnings and custom events, and it
        /// refuses nested project builds.
        /// </summary>
        sealed class Engine : IBuildEngine
        {
            public readonly List<string> Messages = new List<string>();
            public readonly List<string> Errors = new List<string>();
            public bool ContinueOnError => false;
            public int LineNumberOfTaskNode => 0;
            public int ColumnNumberOfTaskNode => 0;
            public string ProjectFileOfTaskNode => "test";
            public void LogErrorEvent(BuildErrorEventArgs e) => Errors.Add(e.Message);
            public void LogWarningEvent(BuildWarningEventArgs e) { }
            /// <summary>
            /// Messages are trimmed so that exact strings match despite the trailing newlines in si
            /// output.
            /// </summary>
            public void LogMessageEvent(BuildMessageEventArgs e) => Messages.Add(e.Message.Trim());
            public void LogCustomEvent(CustomBuildEventArgs e) { }
            public bool BuildProjectFile(string projectFileName, string[] targetNames, System.Collections.IDictionary globalProperties, System.Collections.IDictionary targetOutputs) => false;
        }
    }
}
