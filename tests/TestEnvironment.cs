/*
 * Sets up the folders the program runs in during tests, plus helpers to reset them and to run
 * outside tools. The static constructor climbs from the test binaries to the folder holding
 * Obmevo.sln, creates the per-process root and installs TestAppContext as the program's
 * AppContext. Reset closes DataCenter, wipes the base folder and recreates the key's folders
 * empty. MakePackage runs a Python script through Run, which asserts a zero exit code. Test
 * parallelism is disabled for the assembly because every test shares these folders and the single
 * AppContext.
 */
using System;
using System.Diagnostics;
using System.IO;
using Obmevo.Data;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Obmevo.Tests
{
    /// <summary>
    /// The program's folders for the tests: Base under a temporary root and the USB key stand-in
    /// (a hidden, read-only folder) beside it. DataCenter reads them once, so every test shares them.
    /// </summary>
    internal class TestAppContext : Obmevo.Utils.AppContext
    {
        /// <summary>
        /// The process ID in the name keeps concurrent test runs from sharing a root.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "obmevo-tests-" + Process.GetCurrentProcess().Id);

        public override string AppRootPath
        {
            get { return Root; }
        }

        public override string UsbKeyRootPath
        {
            // The key root is a dot-named folder under Root.
            get { return Path.Combine(Root, ".Disk4"); }
        }
    }

    internal static class TestEnvironment
    {
        public static readonly string RepoRoot;

        static TestEnvironment()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // If no ancestor holds the file, GetDirectoryName reaches null and Path.Combine throws
            // ArgumentNullException.
            while (!File.Exists(Path.Combine(dir, "Obmevo.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            RepoRoot = dir;
            Directory.CreateDirectory(TestAppContext.Root);
            Obmevo.Utils.AppContext.Instance = new TestAppContext();
        }

        public static Obmevo.Utils.AppContext Context
        {
            get { return Obmevo.Utils.AppContext.Instance; }
        }

        /// <summary>No database, and a plugged key with an empty GPSYNC tree.</summary>
        public static void Reset()
        {
            // Closes DataCenter first so no open database holds files in the folder being deleted.
            DataCenter.Close();
            if (Directory.Exists(Context.AppBasePath))
            {
                Directory.Delete(Context.AppBasePath, true);
            }
            Directory.CreateDirectory(Context.AppBasePath);
            PlugKey();
            foreach (string path in new[] { Context.UsbKeyFProdPath, Context.UsbKeyIntervPath, Context.UsbKeyBackupDbPath, Context.UsbKeyRestoreDbPath })
            {
                // Deletes and recreates each key folder so files from earlier tests are gone.
                if (Directory.Exists(path)) Directory.Delete(path, true);
                Directory.CreateDirectory(path);
            }
        }

        public static void PlugKey()
        {
            Directory.CreateDirectory(Context.UsbKeyRootPath);
            // Sets mode 555 on the key root; Unplugging in SyncTests changes it to 755.
            Run("chmod", "555 \"" + Context.UsbKeyRootPath + "\"");
        }

        /// <summary>Writes a sample package on the key with the PC software's stand-in.</summary>
        public static string MakePackage(string id = null, string stamp = null, string fprod = null)
        {
            string script = Path.Combine(RepoRoot, "stubs", "package", "make_pbf.py");
            // Writes to the key's FProd folder unless another folder is given.
            string args = "\"" + script + "\" \"" + (fprod ?? Context.UsbKeyFProdPath) + "\"";
            if (id != null) args += " --id " + id + " --name \"Ferme " + id + "\"";
            if (stamp != null) args += " --stamp " + stamp;
            // The script's output, trimmed, is returned as the package path that SyncTests passes
            // to PbfFileInfo.
            return Run("python3", args).Trim();
        }

        internal static string Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit, so the child cannot stall
                // on a full pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
                return output;
            }
        }
    }
}
