/*
 * Covers synchronisation between the dossier and the key: exporting interventions as a .pbi zip,
 * an export cut short by the key leaving, importing newer and older packages, and exporting a
 * rescue copy again. The constructor imports a package stamped five minutes back, records one
 * intervention with P1 and A1, and closes the database. ReadEntry opens a named zip entry and
 * reads it as code page 1252 text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Obmevo.Data;
using Obmevo.Forms;
using Obmevo.Utils;
using Xunit;

namespace Obmevo.Tests
{
    public class SyncTests
    {
        private readonly Dossier _dossier;
        private readonly string _interventionId;

        /// <summary>The sample imported with one intervention recorded, its database closed as fParamDialog finds it.</summary>
        public SyncTests()
        {
            TestEnvironment.Reset();
            // The five-minute-old stamp sits between the day-old package and the current one made
            // in NewerPackageReplacesTheDossierAnOlderOneIsRefused, so one is older and the other
            // newer.
            TestEnvironment.MakePackage(stamp: DateTime.Now.AddMinutes(-5).ToString("yyyyMMdd_HHmmss"));
            _dossier = DataTests.ImportFromKey();
            DataCenter.OpenCurrentDb();
            _interventionId = DataTests.Record(DataCenter.CurrentDb, "P1", "A1").ID;
            DataCenter.CloseCurrentDb();
        }

        private string Interv
        {
            get { return TestEnvironment.Context.UsbKeyIntervPath; }
        }

        private static string ReadEntry(string zip, string name)
        {
            using (var file = new ZipFile(zip))
            using (var reader = new StreamReader(file.GetInputStream(file.GetEntry(name)), System.Text.Encoding.GetEncoding(1252)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void InterventionsGoToTheKeyAndLeaveTheDossier()
        {
            // Allowed while the recorded intervention is in the dossier, and refused after the
            // export has taken it out.
            Assert.True(DataCenter.CanSynchronizeToPc("MGW", "D001"));

            DataCenter.SynchronizeToPc("MGW", "D001", null);

            // Single also asserts that exactly one .pbi was written.
            string pbi = Directory.GetFiles(Interv, "*.pbi").Single();
            Assert.StartsWith("MGW_D001_", Path.GetFileName(pbi));
            string xml = ReadEntry(pbi, "PBI.xml");
            Assert.Contains(_interventionId, xml);
            Assert.Contains("P1", xml);
            Assert.Contains("A1", xml);
            Assert.False(DataCenter.CanSynchronizeToPc("MGW", "D001"));
        }

        /// <summary>Takes the key out as the given step is reported.</summary>
        private class Unplugging : ProgressNotifier
        {
            /// <summary>
            /// Counts down on each progress report. With 3, the third report reaches 0 and runs
            /// chmod once; later reports go below zero and never match again.
            /// </summary>
            private int _step;

            public Unplugging(int step)
            {
                _step = step;
            }

            public override void NotifyProgressing()
            {
                base.NotifyProgressing();
                // The base notification runs first, then the key root's mode changes from the 555
                // set by PlugKey to 755, and the test expects UsbKeyUnpluggedException to follow.
                if (--_step == 0) TestEnvironment.Run("chmod", "755 \"" + TestEnvironment.Context.UsbKeyRootPath + "\"");
            }
        }

        [Fact]
        public void KeyUnpluggedOnceTheDossierIsEmptiedKeepsItsRescueCopies()
        {
            // The third step is the export; the interventions are deleted right after it.
            Assert.Throws<Mivimex.IO.UsbKeyUnpluggedException>(() => DataCenter.SynchronizeToPc("MGW", "D001", new Unplugging(3)));

            // The interventions are already gone from the dossier, yet the single rescue copy in
            // its folder must still hold the intervention.
            Assert.False(DataCenter.CanSynchronizeToPc("MGW", "D001"));
            PbiInfo rescue = PbiInfo.GetInfos(DataCenter.BuildDbPath("MGW", "D001")).Single();
            Assert.Contains(_interventionId, ReadEntry(rescue.Filename, "PBI.xml"));
        }

        [Fact]
        public void NewerPackageReplacesTheDossierAnOlderOneIsRefused()
        {
            string older = TestEnvironment.MakePackage(stamp: DateTime.Now.AddDays(-1).ToString("yyyyMMdd_HHmmss"));
            // A package a day older than the imported one must be refused with the too-old message
            // key.
            var warning = Assert.Throws<Warning>(() => DataCenter.SynchronizeFromPc(new PbfFileInfo(older), null));
            Assert.Equal("General.sPbfTooOldMessage", warning.Message);

            string newer = TestEnvironment.MakePackage(stamp: DateTime.Now.ToString("yyyyMMdd_HHmmss"));
            DataCenter.SynchronizeFromPc(new PbfFileInfo(newer), null);

            string dbPath = DataCenter.BuildDbPath("MGW", "D001");
            // The dossier folder must then hold a single .pbf, the newer one, and no interventions
            // left to export.
            Assert.Equal(Path.GetFileName(newer), Path.GetFileName(Directory.GetFiles(dbPath, "*.pbf").Single()));
            Assert.False(DataCenter.CanSynchronizeToPc("MGW", "D001"));
        }

        [Fact]
        public void LostKeyCopiesTheRescueExportAgain()
        {
            DataCenter.SynchronizeToPc("MGW", "D001", null);
            // Empties the key's intervention folder, as if the export had been lost.
            foreach (string file in Directory.GetFiles(Interv)) File.Delete(file);

            PbiInfo rescue = PbiInfo.GetInfos(DataCenter.BuildDbPath("MGW", "D001")).First();
            DataCenter.ExportPbi(rescue.Filename);

            // The rescue copy must come back as the only file, named after its Comment with .pbi
            // added.
            Assert.Equal(new[] { rescue.Comment + ".pbi" }, Directory.GetFiles(Interv).Select(Path.GetFileName).ToArray());
        }
    }
}
