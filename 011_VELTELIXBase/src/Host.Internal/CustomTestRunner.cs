/*
 * Runs a downloaded test program and sends its console output to a server. RunOnlineTest checks
 * the test number with an HTTP post, then downloads and unzips the test package into a new temp
 * folder. It starts the executable with an extra --eopipe= argument that carries an
 * OutputCollector's key, waits for the program to exit, posts the collected text through
 * SubmitResult and deletes the folder. A process started with that argument calls Initialize,
 * which sends Console output into a shared buffer. That process must later call FlushOutput, which
 * sends the buffer as UTF-8 bytes on the named channel to the collector.
 */
namespace Host.Internal
{
    using System;
    using System.Text;
    using System.Net;
    using System.IO;
    using System.Diagnostics;
    using VELTELIX.Base;

    internal class CustomTestRunner
    {
        /// <summary>
        /// Channel name taken from the --eopipe= argument in Initialize. FlushOutput opens a
        /// PipeResultWriter on it, so it stays null if Initialize saw no such argument.
        /// </summary>
        private static string pipeName;
        /// <summary>
        /// Backs outputWriter. Once Initialize points Console at that writer, all printed text
        /// collects here until FlushOutput reads it.
        /// </summary>
        private static System.Text.StringBuilder outputBuffer;
        private static TextWriter outputWriter;

        #region 方法宣告
        /// <summary>
        /// Picks random names under the system temp path until one does not exist, then creates
        /// that directory. The caller gets a new directory that it can delete as a whole.
        /// </summary>
        private static string CreateTempDirectory()
        {
            string path;
            do
            {
                path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            }
            while (System.IO.Directory.Exists(path));
            System.IO.Directory.CreateDirectory(path);
            return path;
        }
        #endregion

        #region 方法宣告
        /// <summary>
        /// Returns the positive result ID from SubmitResult. Any failure along the way (rejected
        /// number, download, extraction, submit) comes out as an exception. A null reporter is
        /// replaced by a no-op one, so the progress calls need no null checks.
        /// </summary>
        internal static int RunOnlineTest(string testNo, string arguments, string name, IProgressReporter reporter)
        {
            if ((reporter == null))
            {
                reporter = new CustomTestRunner.NullProgressReporter();
            }
            CustomTestRunner.TempFolder folder;
            folder = new CustomTestRunner.TempFolder();
            // DirectoryPath stays null until the temp folder exists, so the finally block deletes
            // only a folder that was actually created. A rejected test number leaves nothing to
            // clean up.
            folder.DirectoryPath = null;
            try
            {
                System.Text.StringBuilder request;
                int verifyResult;
                string zipPath;
                string downloadUrl;
                System.Net.WebClient client;
                ZipExtractor extractor;
                string exePath;
                string output;
                reporter.ReportProgress("Verifying test number....");
                request = new System.Text.StringBuilder();
                request.AppendLine("{");
                request.AppendFormat("TestNo:{0},\n", JsonString.Quote(testNo));
                request.AppendLine("}");
                verifyResult = HttpPoster.Post("http://api.testvendor.example/CustomTest/Verify", request.ToString());
                // A zero reply from the verify call means the number was rejected. The check runs
                // before any download, so no folder is made for an invalid number.
                if ((verifyResult == 0))
                {
                    throw new System.Exception("Invalid test number. Please contact Fabrikam Software for the correct test number.");
                }
                reporter.ReportProgress("Downloading test files....");
                folder.DirectoryPath = CreateTempDirectory();
                zipPath = System.IO.Path.Combine(folder.DirectoryPath, "CustomTest.zip");
                // The archive URL is built directly from testNo, so the verified number also
                // selects which package is fetched. The URL goes through HttpPoster.Resolve before
                // the download.
                downloadUrl = string.Format("https://www.testvendor.example/Test/{0}.zip", testNo);
                client = new System.Net.WebClient();
                using (client)
                {
                    client.DownloadFile(HttpPoster.Resolve(downloadUrl), zipPath);
                }
                reporter.ReportProgress("Extracting test files....");
                extractor = new ZipExtractor();
                // The archive is unpacked next to itself, and the runner then expects
                // CustomTest.exe at the root of that folder.
                extractor.Extract(zipPath, folder.DirectoryPath, null);
                reporter.ReportProgress("Running the test....");
                exePath = System.IO.Path.Combine(folder.DirectoryPath, "CustomTest.exe");
                // Blocks until the test process exits. The value submitted is the text the process
                // sent over the channel, not its exit code.
                output = RunTestExecutable(exePath, arguments);
                return SubmitResult(testNo, name, arguments, output, reporter);
            }
            finally
            {
                if ((folder.DirectoryPath != null))
                {
                    // The delegate is bound to the TempFolder object, so DeleteDirectory reads the
                    // path assigned inside the try block at the time it runs.
                    SafeInvoker.InvokeSafely(new VELTELIX.Base.Action(folder.DeleteDirectory));
                }
            }
        }
        /// <summary>
        /// Creates the collector first, so its channel exists before the child process starts. It
        /// then waits for the child to exit and returns the collector's text, which starts with the
        /// Version line added in the collector's constructor.
        /// </summary>
        public static string RunTestExecutable(string fileName, string arguments)
        {
            CustomTestRunner.OutputCollector collector;
            collector = new CustomTestRunner.OutputCollector();
            System.Diagnostics.ProcessStartInfo startInfo;
            startInfo = new System.Diagnostics.ProcessStartInfo();
            startInfo.UseShellExecute = true;
            startInfo.FileName = fileName;
            if ((arguments == null))
            {
                arguments = string.Empty;
            }
            // Appends the channel key to the caller's arguments. For example, arguments "-x" and
            // key K give "-x --eopipe=K", and null arguments give " --eopipe=K" with a leading
            // space.
            arguments = string.Format("{0} --eopipe={1}", arguments, collector.LicenseKey);
            startInfo.Arguments = arguments;
            System.Diagnostics.Process process;
            process = System.Diagnostics.Process.Start(startInfo);
            process.WaitForExit();
            return collector.Output;
        }
        /// <summary>
        /// Encodes the output with CrashReport.Encode and posts it with the test number and name,
        /// both quoted by JsonString.Quote. Returns the server's result ID when it is positive. A
        /// zero or negative ID throws, and the exception message includes the server's reply text.
        /// </summary>
        internal static int SubmitResult(string testNo, string name, string arguments, string result, IProgressReporter reporter = null)
        {
            result = CrashReport.Encode(result);
            if ((reporter == null))
            {
                reporter = new CustomTestRunner.NullProgressReporter();
            }
            reporter.ReportProgress("Submitting result....");
            StringBuilder request;
            request = new System.Text.StringBuilder();
            request.AppendLine("{");
            request.AppendFormat("TestNo:{0},\n", JsonString.Quote(testNo));
            request.AppendFormat("Result:{0},\n", result);
            request.AppendFormat("Name:{0},\n", JsonString.Quote(name));
            request.AppendLine("}");
            string reply;
            int resultId;
            resultId = HttpPoster.Post("http://api.testvendor.example/CustomTest/SaveResult", request.ToString(), out reply);
            if ((resultId > 0))
            {
                reporter.ReportProgress(string.Format("Result submitted successfully. Result ID is {0}. You may close this window now.", resultId));
                return resultId;
            }
            throw new System.Exception("Failed to save result. server reply:" + reply);
        }
        /// <summary>
        /// Marks the runtime as a custom-test run. When an --eopipe= argument is present, it
        /// redirects Console output into a new buffer. Substring(9) drops the nine-character
        /// prefix, so --eopipe=abc gives pipeName "abc". If the argument appears twice, the last
        /// one wins and text buffered before it is lost.
        /// </summary>
        internal static void Initialize(string[] args)
        {
            RuntimeSettings.RunAsCustomTest = true;
            Runtime.ApplicationID = "EOCustomTest";
            foreach (string arg in args)
            {
                if (arg.StartsWith("--eopipe="))
                {
                    pipeName = arg.Substring(9);
                    outputBuffer = new System.Text.StringBuilder();
                    outputWriter = new System.IO.StringWriter(outputBuffer);
                    System.Console.SetOut(outputWriter);
                }
            }
        }
        /// <summary>
        /// Requires that Initialize found an --eopipe= argument; otherwise outputWriter is null and
        /// Flush throws. Flushing first makes sure all written text is in the buffer, which is then
        /// sent once as UTF-8 bytes on the named channel.
        /// </summary>
        internal static void FlushOutput()
        {
            string text;
            outputWriter.Flush();
            text = outputBuffer.ToString();
            CustomTestRunner.PipeResultWriter writer;
            writer = new CustomTestRunner.PipeResultWriter(pipeName);
            byte[] bytes;
            bytes = System.Text.Encoding.UTF8.GetBytes(text);
            writer.RequestWriter.WriteBytes(bytes);
            writer.Execute();
        }
        #endregion

        #region 類別宣告
        /// <summary>
        /// The only message kind used on either end. PipeResultWriter sends Default, and
        /// OutputCollector handles only Default.
        /// </summary>
        private enum OutputChannel : int
        {
            #region 列舉成員宣告
            Default = 0,
            #endregion
        }
        #endregion

        #region 類別宣告
        /// <summary>
        /// Discards every message. It is substituted when a caller passes no reporter.
        /// </summary>
        internal class NullProgressReporter : IProgressReporter
        {
            public void ReportProgress(string message)
            {
            }
        }
        #endregion

        #region 類別宣告
        /// <summary>
        /// Receiving end of the channel. Its base is built with a name from IpcNaming.GetTempName,
        /// and each Default message's bytes are decoded as UTF-8 and appended to the text that
        /// Output returns.
        /// </summary>
        private class OutputCollector : ObjectCache<CustomTestRunner.OutputChannel>
        {
            private System.Text.StringBuilder output = new System.Text.StringBuilder();
            public OutputCollector() : 
                    base(IpcNaming.GetTempName(true))
            {
                this.output.AppendLine("Version = " + IpcNaming.GetVersionTag(false));
            }
            /// <summary>
            /// The text is appended before the reply is sent back on the same entry. A message
            /// whose typed value is not Default is ignored and gets no reply.
            /// </summary>
            protected override void OnEntryUpdated(object sender, object value)
            {
                LoadableCache<CustomTestRunner.OutputChannel, object>.CacheEntry entry;
                entry = ((LoadableCache<CustomTestRunner.OutputChannel, object>.CacheEntry)(sender));
                ConvertibleBase<CustomTestRunner.OutputChannel>.ConvertibleDefault request;
                request = ((ConvertibleBase<CustomTestRunner.OutputChannel>.ConvertibleDefault)(value));
                if (((CustomTestRunner.OutputChannel)(request.Record.TypedValue) == CustomTestRunner.OutputChannel.Default))
                {
                    byte[] data;
                    data = request.Data;
                    this.output.Append(System.Text.Encoding.UTF8.GetString(data));
                    ConvertibleBase<CustomTestRunner.OutputChannel>.ConvertibleInstance reply;
                    reply = new ConvertibleBase<CustomTestRunner.OutputChannel>.ConvertibleInstance(CustomTestRunner.OutputChannel.Default);
                    entry.Send(reply);
                }
            }
            public string Output
            {
                get
                {
                    return this.output.ToString();
                }
            }
        }
        #endregion

        #region 類別宣告
        /// <summary>
        /// Sending end. FlushOutput fills the request through RequestWriter and sends it with
        /// Execute.
        /// </summary>
        private class PipeResultWriter : PipeCall<CustomTestRunner.OutputChannel>
        {
            public PipeResultWriter(string pipeName) : 
                    base(pipeName, CustomTestRunner.OutputChannel.Default)
            {
            }
        }
        #endregion

        #region 類別宣告
        /// <summary>
        /// Holds the temp path in a separate object, so the cleanup delegate created in
        /// RunOnlineTest sees the value assigned later.
        /// </summary>
        private sealed class TempFolder
        {
            public string DirectoryPath;

            #region 方法宣告
            internal void DeleteDirectory()
            {
                // The recursive delete removes the archive, the extracted files and the folder
                // together.
                System.IO.Directory.Delete(DirectoryPath, true);
            }
            #endregion
        }
        #endregion
    }
}
