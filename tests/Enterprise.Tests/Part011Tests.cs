using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Host.Internal;
using Microsoft.Win32;
using Xunit;
using LicenseManager = Host.Internal.LicenseManager;
using static Enterprise.Tests.TestSupport;

namespace Enterprise.Tests
{
    /// <summary>Tests of 011, VELTELIX.Base: the shared base code of the family.</summary>
    public class Part011Tests
    {
        [Fact]
        public void DataUri_CreateAndParse()
        {
            string uri = DataUri.Create("<p>é</p>");
            Assert.Equal("data:text/html;base64," + Convert.ToBase64String(Encoding.UTF8.GetBytes("<p>é</p>")), uri);

            DataUri parsed = DataUri.Parse(" " + uri + " ");
            Assert.Equal(uri, parsed.ToString());
            // The plain form of the same content is the same data.
            Assert.True(parsed.Equals(new DataUri("<p>é</p>")));
            Assert.False(parsed.Equals(new DataUri("<p>e</p>")));

            Assert.Equal("data:text/plain,a,b", DataUri.Parse("data:text/plain,a,b").ToString());
            Assert.Null(DataUri.Parse("http://localhost/"));
            Assert.Null(DataUri.Parse("data:text/plain"));
        }

        private class Releasable : IReleasable
        {
            public bool Released;

            public void Release()
            {
                Released = true;
            }
        }

        [Fact]
        public void ExpiringCache_DropsExpiredEntriesAndReleasesThem()
        {
            ExpiringCache<string, string> cache = new ExpiringCache<string, string>(1);
            Releasable old = new Releasable();
            cache.Set("old", null, old, 1);
            cache.Set("old", "sub", "subvalue", 1);
            Assert.Same(old, cache.Get<Releasable>("old"));
            Assert.Equal("subvalue", cache.Get<string>("old", "sub"));
            Assert.Null(cache.Get<string>("missing"));

            Thread.Sleep(1200);
            // A later Set cleans up the entries past their time.
            cache.Set("new", null, "value", 60);
            Assert.Null(cache.Get<Releasable>("old"));
            Assert.True(old.Released);
            Assert.Equal("value", cache.Get<string>("new"));
        }

        [Fact]
        public void ExpiringCache_SetRefreshesAnEntryPastItsTime()
        {
            ExpiringCache<string, string> cache = new ExpiringCache<string, string>(1);
            cache.Set("key", null, "first", 1);
            Thread.Sleep(1200);
            // This Set runs a clean-up; the value it has just stored is not judged expired.
            cache.Set("key", null, "second", 1);
            Assert.Equal("second", cache.Get<string>("key"));
        }

        [Fact]
        public void WeakCache_LooksUpLiveValuesAndForgetsRemovedOnes()
        {
            WeakCache<int, object> cache = new WeakCache<int, object>();
            object value = new object();
            cache[1] = value;
            Assert.Same(value, cache[1]);
            Assert.Null(cache[2]);
            cache[1] = null;
            Assert.Null(cache[1]);
            GC.KeepAlive(value);
        }

        [Fact]
        public void FileCache_DeletesFilesOlderThanMaxAge()
        {
            string dir = Path.Combine(Path.GetTempPath(), "Part011FileCache-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string old = Path.Combine(dir, "old.tmp");
                string other = Path.Combine(dir, "old.keep");
                File.WriteAllText(old, "x");
                File.WriteAllText(other, "x");
                // Cleans *.tmp files unused for 5 s; the cache's timer runs every 10 s.
                FileCache.RegisterDirectory(dir, "*.tmp", 5000, 0);
                Thread.Sleep(7000);
                string recent = Path.Combine(dir, "recent.tmp");
                File.WriteAllText(recent, "x");

                Stopwatch watch = Stopwatch.StartNew();
                while (File.Exists(old) && watch.ElapsedMilliseconds < 25000)
                {
                    Thread.Sleep(200);
                }
                Assert.False(File.Exists(old));
                Assert.True(File.Exists(recent));
                Assert.True(File.Exists(other));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void JsonObject_WritesAndJsonString_EscapesAndUnescapes()
        {
            JsonObject inner = new JsonObject();
            inner.Add("n", new JsonObject.JsonValue(5));
            JsonObject json = new JsonObject();
            json.Add("name", new JsonObject.JsonValue("a\"b'c\r\n\\ é</script>"));
            json.Add("list", new JsonObject.JsonValue[] { new JsonObject.JsonValue(1), new JsonObject.JsonValue((string)null) });
            json.Add("inner", new JsonObject.JsonValue(inner));
            string nl = Environment.NewLine;
            Assert.Equal(
                "{" + nl +
                "\"name\":\"a\\\"b'c\\r\\n\\\\ \\u00E9</\\x73cript>\"," + nl +
                "\"list\":[1, null]," + nl +
                "\"inner\":{" + nl + "\"n\":5" + nl + "}" + nl + nl +
                "}" + nl,
                json.ToString());

            string text = "quote \" apostrophe ' back \\ cr \r lf \n unicode \u4e2d";
            string escaped = JsonString.Escape(text);
            Assert.Equal("quote \\\" apostrophe \\' back \\\\ cr \\r lf \\n unicode \\u4E2D", escaped);
            Assert.Equal(text, JsonString.Unescape(escaped));
            Assert.Equal("null", JsonString.Quote(null));
        }

        [Fact]
        public void JsonString_UnescapesWhatQuoteWrites()
        {
            string text = "tab \t slash / end </script> done";
            Assert.Equal(text, JsonString.Unescape(JsonString.Quote(text, false)));
            Assert.Equal("a/b\tc", JsonString.Unescape("a\\/b\\tc"));
        }

        [Fact]
        public void TextCodec_EncodeDecodeRoundTrip()
        {
            string encoded = TextCodec.Encode("licence|2026-12-10");
            Assert.NotEqual("licence|2026-12-10", encoded);
            Assert.Equal("licence|2026-12-10", TextCodec.Decode(encoded));

            byte[] key = { 9, 8, 7 };
            Assert.Equal("upload|1", TextCodec.Decode(TextCodec.Encode("upload|1", key), key));
            Assert.NotEqual("upload|1", TextCodec.Decode(TextCodec.Encode("upload|1", key)));

            Assert.Equal(TextCodec.ComputeHash("text"), TextCodec.ComputeHash("text"));
            Assert.NotEqual(TextCodec.ComputeHash("text"), TextCodec.ComputeHash("text", "other salt"));
            Assert.Equal("<a>1</a><signature>S</signature>", TextCodec.ReplaceSignature("<a>1</a><signature>x y</signature>", "S"));
        }

        [Fact]
        public void RsaHybridCipher_EncryptDecryptSignVerify()
        {
            string publicKey;
            string privateKey;
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
            {
                publicKey = rsa.ToXmlString(false);
                privateKey = rsa.ToXmlString(true);
            }
            RsaHybridCipher cipher = new RsaHybridCipher(publicKey, privateKey);
            byte[] data = new byte[1000];
            new Random(11).NextBytes(data);
            byte[] encrypted = cipher.Encrypt(data);
            Assert.Equal(data, cipher.Decrypt(encrypted));
            // Lengths that are not whole blocks come back unchanged too.
            Assert.Equal("short text", Encoding.UTF8.GetString(cipher.Decrypt(cipher.Encrypt("short text"))));

            byte[] signature = cipher.Sign(data);
            Assert.True(cipher.Verify(data, signature));
            data[0] ^= 1;
            Assert.False(cipher.Verify(data, signature));

            // The built-in key is public only: it encrypts the log but can not decrypt.
            byte[] log = RsaHybridCipher.DefaultKeys.Encrypt("log");
            Assert.Throws<Exception>(() => RsaHybridCipher.DefaultKeys.Decrypt(log));
        }

        [Fact]
        public void EncryptedResource_ReadsScrambledAndPlainResources()
        {
            byte[] content = Encoding.UTF8.GetBytes("embedded data of the product");
            byte[] key = new byte[20];
            new Random(3).NextBytes(key);
            key[0] = content[0];
            // Layout: [any bytes][key (20)][content + key, byte by byte][offset of the key (int)]
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(new byte[] { 1, 2, 3 });
            writer.Write(key);
            for (int i = 0; i < content.Length; i++)
            {
                writer.Write((byte)(content[i] + key[i % key.Length]));
            }
            writer.Write(3);
            writer.Flush();

            string dir = Path.Combine(Path.GetTempPath(), "Part011Resource-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string scrambled = Path.Combine(dir, "scrambled.bin");
                string plain = Path.Combine(dir, "plain.bin");
                File.WriteAllBytes(scrambled, stream.ToArray());
                File.WriteAllBytes(plain, content);
                CompilerParameters parameters = new CompilerParameters();
                parameters.OutputAssembly = Path.Combine(dir, "Part011Resources.dll");
                parameters.EmbeddedResources.Add(scrambled);
                parameters.EmbeddedResources.Add(plain);
                using (CodeDomProvider provider = CodeDomProvider.CreateProvider("CSharp"))
                {
                    CompilerResults results = provider.CompileAssemblyFromSource(parameters, "public class Part011Resources { }");
                    Assert.Empty(results.Errors);
                }
                Assembly assembly = Assembly.Load(File.ReadAllBytes(parameters.OutputAssembly));

                Assert.Equal(content, new EncryptedResource(assembly, "scrambled.bin", true).Data);
                Assert.Equal(content, new EncryptedResource(assembly, "plain.bin", false).Data);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private class TestLicensedType
        {
        }

        private class NoLicenseFileProvider : LicenseProviderBase
        {
            internal override void Initialize()
            {
            }

            internal override Type GetLicenseType(string name)
            {
                return name == "TestLicensedType" ? typeof(TestLicensedType) : null;
            }

            internal override void Reset()
            {
            }

            internal override string[] GetKeys()
            {
                return new string[0];
            }

            internal override void SetKey(string key)
            {
            }
        }

        [Fact]
        public void License_RegisterRefusesKeysThatAreNotRealAndTheTrialStays()
        {
            LicenseManager manager = LicenseManager.Ultimate;
            manager.SetValidator(new NoLicenseFileProvider());

            Exception error = Assert.Throws<Exception>(() => LicenseUtil.RegisterLicense(Edition.Ultimate, "ABCDE-12345-FGHIJ-67890-KLMNO"));
            Assert.Equal("License data provided by AddLicense is invalid.", error.Message);
            // A licence document without a valid signature is refused the same way.
            string unsigned = "<license><licenseId>TEST-1</licenseId><signature>AAAA</signature></license>";
            Assert.Throws<Exception>(() => LicenseUtil.RegisterLicense(Edition.Ultimate, unsigned));
            Assert.Throws<Exception>(() => LicenseUtil.RegisterLicense(Edition.Ultimate, TextCodec.Encode(unsigned)));
            // Empty input registers nothing and is no error.
            LicenseUtil.RegisterLicense(Edition.Ultimate, "  ");

            Assert.Null(manager.GetLicenseKeys());
            Assert.False(manager.IsLicensedFor(null, typeof(TestLicensedType)));
            Assert.False(manager.IsTypeLicensed(typeof(TestLicensedType)));
        }

        [Fact]
        public void IpcNaming_Names()
        {
            string version = IpcNaming.GetVersionTag(false);
            int pid = Process.GetCurrentProcess().Id;
            string first = IpcNaming.GetTempName();
            string second = IpcNaming.GetTempName(false);
            string prefix = string.Format("temp.{0}.{1}.{2}.", version, pid, IpcNaming.InstanceId);
            Assert.StartsWith("eo.ipc." + prefix, first);
            Assert.StartsWith(prefix, second);
            Assert.Equal(int.Parse(first.Substring(("eo.ipc." + prefix).Length)) + 1, int.Parse(second.Substring(prefix.Length)));

            string versionString = IpcNaming.GetVersionString();
            Assert.StartsWith("v" + version + "_", versionString);
            Assert.EndsWith(IntPtr.Size == 8 ? "_x64" : "_x86", versionString);
            Assert.Equal(version, IpcNaming.ExtractVersion(versionString));
            Assert.Equal("eo.ipc.im.pipe." + versionString, IpcNaming.GetImPipeName());
            Assert.Equal(@"\\.\pipe\eo.ipc.log.pipe." + pid + "." + IpcNaming.InstanceId, IpcNaming.PipePath(IpcNaming.GetLogName()));
            Assert.Equal("eo.ipc.evt.7.ready", IpcNaming.ReadyEventName(7));
        }

        private class TrialComponent : Component
        {
        }

        [Fact]
        public void TrialDays_AreCountedInTheRegistry()
        {
            const string keyPath = "Control Panel\\Accessibility\\Timeout\\{7D575FD4-22DE-463f-A640-7E6C2583F55D}\\2";
            AssemblyName assembly = typeof(TrialComponent).Assembly.GetName();
            string productId = string.Format("{0},{1}.{2}", assembly.Name, assembly.Version.Major, assembly.Version.Minor);
            RemoveTrialEntries(keyPath, productId);
            try
            {
                // The first use records today; the count is the days since.
                Assert.Equal(0, LicenseManager.GetUsageDays(new TrialComponent()));
                string valueName = FindTrialEntry(keyPath, productId);
                Assert.NotNull(valueName);
                Assert.Equal(0, LicenseManager.GetUsageDays(new TrialComponent()));

                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    string started = DateTime.Today.AddDays(-12).ToString("d", System.Globalization.CultureInfo.InvariantCulture);
                    key.SetValue(valueName, TextCodec.Encode(productId + "|" + started));
                }
                Assert.Equal(12, LicenseManager.GetUsageDays(new TrialComponent()));
            }
            finally
            {
                RemoveTrialEntries(keyPath, productId);
            }
        }

        private static string FindTrialEntry(string keyPath, string productId)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (key == null)
                {
                    return null;
                }
                foreach (string name in key.GetValueNames())
                {
                    string value = key.GetValue(name) as string;
                    if (value != null && TextCodec.Decode(value).StartsWith(productId + "|"))
                    {
                        return name;
                    }
                }
            }
            return null;
        }

        private static void RemoveTrialEntries(string keyPath, string productId)
        {
            string name;
            while ((name = FindTrialEntry(keyPath, productId)) != null)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath, true))
                {
                    key.DeleteValue(name);
                }
            }
        }

        private class RecordingListener : TraceListener
        {
            public StringBuilder Text = new StringBuilder();

            public override void Write(string message)
            {
                lock (Text)
                {
                    Text.Append(message);
                }
            }

            public override void WriteLine(string message)
            {
                lock (Text)
                {
                    Text.AppendLine(message);
                }
            }
        }

        [Fact]
        public void Logger_WritesToTheConfiguredTraceListeners()
        {
            RecordingListener listener = new RecordingListener();
            Trace.Listeners.Add(listener);
            try
            {
                Logger.Log("Part011 logger line");
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Matches(@"\d\d:\d\d:\d\d\.\d{4} - Part011 logger line", listener.Text.ToString());
        }

        [Fact]
        public void DiagnosticLog_IsWrittenToTheConfiguredFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), "Part011Log-" + Guid.NewGuid().ToString("N"));
            string logFile = Path.Combine(dir, "base.log");
            // The log file is read from the settings when logging starts: do that in a fresh application domain. It is
            // not unloaded: Mono 6.8 crashes later in the process once a domain that ran the log pipe's channel is unloaded.
            Environment.SetEnvironmentVariable("VELTELIX_BASE_LOGFILEPATH", logFile);
            AppDomain domain = AppDomain.CreateDomain("Part011Log", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(WriteDiagnosticLines);
            }
            finally
            {
                Environment.SetEnvironmentVariable("VELTELIX_BASE_LOGFILEPATH", null);
            }
            try
            {
                string[] files = Directory.GetFiles(dir, "base.*.log");
                Assert.Single(files);
                string text = File.ReadAllText(files[0]);
                Assert.Matches(@"\d{4}-\d\d-\d\d \d\d\.\d\d\.\d\d\.\d{3}: PID\(\d+\), first line 1", text);
                Assert.Contains("Warning: second line", text);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void WriteDiagnosticLines()
        {
            DiagnosticHelper.Log("first line {0}", 1);
            DiagnosticHelper.ReportWarning("second line");
            DiagnosticHelper.FlushNativeLog();
        }

        [Fact]
        public void DiagnosticLog_IsAnsweredOnTheProcessLogPipe()
        {
            // The log writer serves the process's log on its pipe (DumpRequestHandler, through the kernel32 stand-in).
            DiagnosticHelper.Log("line for the pipe");
            LogRequestChannel channel = new LogRequestChannel(IpcNaming.GetLogName());
            channel.StartIoThread();
            channel.Send(new ConvertibleBase<LogRequestKind>.ConvertibleInstance(LogRequestKind.Text));
            Assert.True(channel.Answered.WaitOne(10000));
            channel.CloseChannel();
            Assert.Contains("line for the pipe", Encoding.UTF8.GetString(channel.Answer));
            Assert.DoesNotContain("EntryPointNotFoundException", DiagnosticHelper.GetLogText());
        }

        private enum LogRequestKind
        {
            Text
        }

        /// <summary>A client of a process's log pipe: DumpRequestHandler answers a Text request with the log.</summary>
        private class LogRequestChannel : ConvertibleBase<LogRequestKind>
        {
            public readonly ManualResetEvent Answered = new ManualResetEvent(false);
            public byte[] Answer;

            public LogRequestChannel(string name) : base(false, name, ValueRange.Default)
            {
            }

            protected override void OnUnhandledMessage(object message)
            {
                Answer = ((ConvertibleDefault)message).ReadRemainingBytes();
                Answered.Set();
            }
        }

        /// <summary>
        /// The vendor's servers' stand-in (stubs/VendorServer) on a free port with the custom test OpenChrome-0005
        /// (stubs/VendorServer/CustomTest.cs); VELTELIX.Base is pointed at it, and its session cipher gets a key pair
        /// of the test's own, so that what it encodes for the vendor can be read back.
        /// </summary>
        private sealed class VendorServer : IDisposable
        {
            public readonly string Data = Directory.CreateDirectory(TempFile("vendor")).FullName;
            private readonly Process process;
            private readonly RsaHybridCipher vendorKeys = RsaHybridCipher.DefaultKeys;
            private readonly RsaHybridCipher testKeys;

            public VendorServer()
            {
                string stubs = Path.Combine(Repository, "stubs", "VendorServer");
                string server = Path.Combine(Data, "VendorServer.exe");
                Run("mcs", "-r:System.IO.Compression -r:System.IO.Compression.FileSystem -out:" + Quote(server) + " " + Quote(Path.Combine(stubs, "VendorServer.cs")));
                string test = Directory.CreateDirectory(Path.Combine(Data, "Test", "OpenChrome-0005")).FullName;
                Run("mcs", "-out:" + Quote(Path.Combine(test, "CustomTest.exe")) + " " + Quote(Path.Combine(stubs, "CustomTest.cs")));
                File.Copy(Path.Combine(Build, "VELTELIX.Base.dll.config"), Path.Combine(test, "CustomTest.exe.config"));
                int port = FreePort();
                process = Process.Start(new ProcessStartInfo("mono", Quote(server) + " " + port + " " + Quote(Data)) { UseShellExecute = false, RedirectStandardOutput = true });
                process.StandardOutput.ReadLine();   // listening
                Environment.SetEnvironmentVariable("VELTELIX_BASE_VENDORSERVER", "http://127.0.0.1:" + port + "/");
                using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024))
                {
                    testKeys = new RsaHybridCipher(rsa.ToXmlString(false), rsa.ToXmlString(true));
                }
                RsaHybridCipher.DefaultKeys = testKeys;
            }

            /// <summary>The result posted to the server under the id.</summary>
            public string Result(int id)
            {
                return File.ReadAllText(Path.Combine(Data, "Results", id + ".txt"));
            }

            /// <summary>The text that CrashReport.Encode encoded (a JSON string of the encrypted bytes in base 64).</summary>
            public string Decode(string encoded)
            {
                return Encoding.UTF8.GetString(testKeys.Decrypt(Convert.FromBase64String(encoded.Trim().Trim('"'))));
            }

            public void Dispose()
            {
                RsaHybridCipher.DefaultKeys = vendorKeys;
                Environment.SetEnvironmentVariable("VELTELIX_BASE_VENDORSERVER", null);
                process.Kill();
                process.WaitForExit();
                Directory.Delete(Data, true);
            }
        }

        [Fact]
        public void DiagnosticTools_DiagnosticLogIsSavedEncodedOrSubmitted()
        {
            using (VendorServer server = new VendorServer())
            {
                VELTELIX.Base.DiagnosticTools.StartDiagnosticLog("Part011 session");
                DiagnosticHelper.Log("saved line {0}", 1);
                string file = TempFile("diagnostic.log");
                Assert.Equal(0, VELTELIX.Base.DiagnosticTools.StopAndSaveDiagnosticLog(file));
                Assert.Matches(@"PID\(\d+\), saved line 1", server.Decode(File.ReadAllText(file)));

                VELTELIX.Base.DiagnosticTools.StartDiagnosticLog("Part011 session");
                DiagnosticHelper.Log("submitted line");
                int id = VELTELIX.Base.DiagnosticTools.StopAndSaveDiagnosticLog();
                string posted = server.Result(id);
                Assert.Contains("TestNo:\"VELTELIX.DiagnosticTools\"", posted);
                Assert.Contains("Name:\"Part011 session\"", posted);
                string log = server.Decode(System.Text.RegularExpressions.Regex.Match(posted, "Result:(\"[^\"]*\")").Groups[1].Value);
                Assert.Contains("submitted line", log);
                Assert.DoesNotContain("saved line", log);
            }
        }

        [Fact]
        public void DiagnosticTools_StopWithoutStartThrows()
        {
            Exception error = Assert.Throws<Exception>(() => VELTELIX.Base.DiagnosticTools.StopAndSaveDiagnosticLog(TempFile("none.log")));
            Assert.Equal("StartDiagnosticLog must be called first.", error.Message);
        }

        [Fact]
        public void DiagnosticTools_LineLoggedWhileTheLogStopsIsNoError()
        {
            Exception error = null;
            bool done = false;
            Thread logger = new Thread(() =>
            {
                try
                {
                    while (!Volatile.Read(ref done))
                    {
                        DiagnosticHelper.Log("line");
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            logger.Start();
            string file = TempFile("stopped.log");
            for (int i = 0; i < 200 && Volatile.Read(ref error) == null; i++)
            {
                VELTELIX.Base.DiagnosticTools.StartDiagnosticLog();
                Thread.Sleep(1);
                VELTELIX.Base.DiagnosticTools.StopAndSaveDiagnosticLog(file);
            }
            Volatile.Write(ref done, true);
            logger.Join();
            Assert.Null(error);
        }

        [Fact]
        public void DiagnosticTools_RunCustomTestRunsTheServersTestAndSubmitsItsOutput()
        {
            using (VendorServer server = new VendorServer())
            {
                int id = VELTELIX.Base.DiagnosticTools.RunCustomTest("OpenChrome-0005", "--quick", "Part011");
                string posted = server.Result(id);
                Assert.Contains("TestNo:\"OpenChrome-0005\"", posted);
                string output = server.Decode(System.Text.RegularExpressions.Regex.Match(posted, "Result:(\"[^\"]*\")").Groups[1].Value);
                Assert.Contains("Version = " + IpcNaming.GetVersionTag(false), output);
                Assert.Contains("Argument: --quick", output);
                Assert.Contains("Custom test passed.", output);

                Exception error = Assert.Throws<Exception>(() => VELTELIX.Base.DiagnosticTools.RunCustomTest("OpenChrome-9999"));
                Assert.StartsWith("Invalid test number.", error.Message);
            }
        }

        [Fact]
        public void DiagnosticTools_StartDebugMonitorSavesTheLogAsItGrows()
        {
            // The monitor needs DebugMonitorHelper.exe beside the program: the stand-in, its thread reader bundled in.
            string source = Path.Combine(Repository, "stubs", "DebugMonitorHelper", "DebugMonitorHelper.cs");
            string api = TempFile("DebugMonitorHelper.Api.dll");
            string bundle = TempFile("Loading.gif");
            Run("mcs", "-t:library -out:" + Quote(api) + " " + Quote(source));
            using (BinaryWriter writer = new BinaryWriter(File.Create(bundle)))
            {
                writer.Write(new byte[20]);   // the key: zeros leave the bytes as they are
                writer.Write(1);
                writer.Write(Path.GetFileName(api).Length);
                writer.Write(Encoding.UTF8.GetBytes(Path.GetFileName(api)));
                writer.Write((int)new FileInfo(api).Length);
                writer.Write(File.ReadAllBytes(api));
                writer.Write(0);              // where the key is
            }
            Run("mcs", "-resource:" + Quote(bundle) + ",DebugMonitorHelper.Loading.gif -out:" + Quote(Path.Combine(Build, "DebugMonitorHelper.exe")) + " " + Quote(source));
            File.WriteAllText(Path.Combine(Build, "DebugMonitorHelper.exe.config"), "<configuration />");

            // The session file goes to AppData (here $XDG_CONFIG_HOME)/(version)/Diagnostics/(date).
            string appData = Directory.CreateDirectory(TempFile("appdata")).FullName;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
            try
            {
                VELTELIX.Base.DiagnosticTools.StartDebugMonitor("session.log");
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            }
            DiagnosticHelper.Log("monitored line");
            string file = Path.Combine(appData, IpcNaming.GetVersionString(), "Diagnostics", DateTime.Today.ToString("yyyy-MM-dd"), "session.log");
            for (int i = 0; i < 50 && !(File.Exists(file) && File.ReadAllText(file).Contains("monitored line")); i++)
            {
                Thread.Sleep(200);
            }
            Assert.Contains("monitored line", File.ReadAllText(file));
        }

        [Fact]
        public void DiagnosticTools_CaptureDumpWritesADumpOfThisProcess()
        {
            byte[] marker = Guid.NewGuid().ToByteArray();
            IntPtr native = System.Runtime.InteropServices.Marshal.AllocHGlobal(marker.Length);
            string file = TempFile("process.dmp");
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(marker, 0, native, marker.Length);
                VELTELIX.Base.DiagnosticTools.CaptureDump(file);
                byte[] dump = File.ReadAllBytes(file);
                Assert.Equal("MDMP", Encoding.ASCII.GetString(dump, 0, 4));
                // The memory list (stream 9: count, base RVA, then start and size of each range) holds the marker.
                int directory = BitConverter.ToInt32(dump, 12);
                int stream = 0;
                for (int i = 0; i < BitConverter.ToInt32(dump, 8); i++)
                {
                    if (BitConverter.ToInt32(dump, directory + i * 12) == 9)
                        stream = BitConverter.ToInt32(dump, directory + i * 12 + 8);
                }
                long offset = BitConverter.ToInt64(dump, stream + 8);
                long address = native.ToInt64();
                byte[] found = null;
                for (long i = 0, count = BitConverter.ToInt64(dump, stream); i < count && found == null; i++)
                {
                    long start = BitConverter.ToInt64(dump, (int)(stream + 16 + i * 16));
                    long size = BitConverter.ToInt64(dump, (int)(stream + 24 + i * 16));
                    if (address >= start && address < start + size)
                    {
                        found = new byte[marker.Length];
                        Array.Copy(dump, offset + address - start, found, 0, marker.Length);
                    }
                    offset += size;
                }
                Assert.Equal(marker, found);
                // The module list names the loaded files (UTF-16).
                Assert.Contains("libveltelixbase-kernel32.so", Encoding.Unicode.GetString(dump, 0, (int)BitConverter.ToInt64(dump, stream + 8)));
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(native);
                File.Delete(file);
            }
        }
    }
}
