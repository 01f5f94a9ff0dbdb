/*
 * Tests that take the data layer from a package on the simulated key to an open database, then
 * check what was read. Each test builds its packages with TestEnvironment.MakePackage, imports
 * them through DataCenter and asserts on the database or on the files left behind. Two refused
 * imports (a version out of range and a key taken away) must leave no database. The helpers
 * ImportFromKey, OpenSample and Record are also used by the other test classes to start from the
 * imported sample.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obmevo.Data;
using Xunit;

namespace Obmevo.Tests
{
    public class DataTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test here starts from a reset
        /// environment.
        /// </summary>
        public DataTests()
        {
            TestEnvironment.Reset();
        }

        /// <summary>The start's import chain (Program.ImportPbf) on the key's packages.</summary>
        internal static Dossier ImportFromKey()
        {
            // The packages are read from the key's production folder.
            var pbfInfos = PbfInfo.GetFileInfos(TestEnvironment.Context.UsbKeyFProdPath, true);
            // The first dossier returned becomes the current one below, so this relies on
            // GetMissingPbf returning at least one.
            var dossiers = DataCenter.GetMissingPbf(pbfInfos.Select(f => f.Dossier).ToList());
            foreach (var pbfInfo in pbfInfos)
            {
                // Packages are imported one by one, in the order GetFileInfos lists them.
                DataCenter.ImportPbf(pbfInfo, null);
            }
            DataCenter.CurrentDossier = dossiers[0];
            return dossiers[0];
        }

        /// <summary>The sample imported from the key and its database opened, as the main form finds it.</summary>
        internal static Database OpenSample()
        {
            // Reset here as well, because other test classes call this from their own constructors
            // and get no reset from this class's constructor.
            TestEnvironment.Reset();
            TestEnvironment.MakePackage();
            ImportFromKey();
            DataCenter.OpenCurrentDb();
            return DataCenter.CurrentDb;
        }

        /// <summary>Records and saves an intervention on a plot with its inputs, as the journal does.</summary>
        internal static Intervention Record(Database db, string plot, params string[] appros)
        {
            var journal = new Obmevo.Forms.fInterventionData(db, new System.Windows.Forms.BindingSource());
            // AddNew has to succeed before the header and lines below can be filled.
            Assert.True(journal.AddNew());
            journal.Intervention.IDOperation = "1";
            journal.AddParcelles(new List<Parcelle> { db.GetParcelle(plot) });
            journal.AddAppros(db.GetAppros(appros.ToList()));
            // A failed save fails the calling test here, at its setup, not at a later assertion.
            Assert.True(journal.SaveChanges());
            return journal.Intervention;
        }

        [Fact]
        public void SamplePackageIsImportedFromTheKeyAndReadBack()
        {
            TestEnvironment.MakePackage();

            Dossier imported = ImportFromKey();
            Assert.True(DataCenter.IsDbExists);
            DataCenter.OpenCurrentDb();
            Database db = DataCenter.CurrentDb;

            Assert.Equal("D001", imported.ID);
            Assert.Equal("Ferme exemple", db.Dossier.Nom);
            Assert.Equal("MGW", db.Dossier.RadicalAppliPC);
            Assert.Equal("2026", db.CampagneCourante.ID);

            var plots = db.GetParcelles(db.CampagneCourante, db.Exploitations, db.Cultures);
            Assert.Equal(new[] { "P1", "P2" }, plots.Select(p => p.ID).ToArray());
            Assert.Equal(12.5f, plots[0].Surface);
            Assert.Equal(new[] { "S1", "S2", "S3" }, db.GetStadesVegetatif("BLE").Select(s => s.ID).ToArray());

            var appros = db.GetAppros();
            // The expected order is not the order of the IDs, so this also fixes the order in
            // which GetAppros returns the products.
            Assert.Equal(new[] { "A1", "A4", "A5", "A2", "A3" }, appros.Select(a => a.ID).ToArray());
            Assert.All(appros, a => Assert.Equal(OrigineEnum.PC, a.OrigineEnum));
            Assert.True(db.ContainsUsages);

            // Flags that Database.Initialize computes after the import.
            Assert.Contains(db.GetApprosRisques("A1"), a => a.ID == "A4");
            Assert.True(db.GetPhraseRisque("PR2").Interdite);
            Assert.False(db.GetPhraseRisque("PR1").Interdite);
            using (db.Manager.GetOpenedConnection())
            {
                // GetCount runs inside the using block, which holds an opened connection for the
                // length of the call.
                Assert.Equal(3, db.Manager.GetCount<ApproInfo>());
            }
            DataCenter.CloseCurrentDb();
        }

        [Fact]
        public void PackageOfAVersionOutOfRangeIsRefusedAndLeavesNoDatabase()
        {
            // The sample's tables, with a VERSION_FICHIER above 4.00.000, zipped as the PC does.
            string folder = Path.Combine(TestAppContext.Root, "pbf");
            Directory.CreateDirectory(folder);
            string sample = Path.Combine(TestEnvironment.RepoRoot, "stubs", "package", "D001");
            foreach (string file in Directory.GetFiles(sample))
            {
                // Each table file's tab followed by 4.00.000 becomes tab followed by 4.01.000, so
                // the version field is out of range while the rest of the sample is unchanged.
                File.WriteAllText(Path.Combine(folder, Path.GetFileName(file)), File.ReadAllText(file).Replace("\t4.00.000", "\t4.01.000"));
            }
            // The name is the radical, the dossier and a timestamp, like the sample's MGW and
            // D001.
            string comment = "MGW_D001_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            // The zip goes straight into the key's production folder, where GetFileInfos looks.
            Obmevo.Utils.ZipHelper.ZipFiles(Path.Combine(TestEnvironment.Context.UsbKeyFProdPath, comment + ".pbf"), comment, true, Directory.GetFiles(folder));

            var pbfInfo = PbfInfo.GetFileInfos(TestEnvironment.Context.UsbKeyFProdPath, true).Single();
            // The version is judged when the package is listed, before any import.
            Assert.Equal(PbfCompatibility.CEOutDated, pbfInfo.Dossier.Compatibilite);

            Assert.Throws<PbfCompatibilityException>(() => DataCenter.ImportPbf(pbfInfo, null));
            Assert.False(DataCenter.IsDbExists);
            // No folder may be left under the application's base path after the refused import.
            Assert.Empty(Directory.GetDirectories(TestEnvironment.Context.AppBasePath));
        }

        [Fact]
        public void KeyUnpluggedDuringTheImportStopsItAndLeavesNoDatabase()
        {
            TestEnvironment.MakePackage();
            var pbfInfo = PbfInfo.GetFileInfos(TestEnvironment.Context.UsbKeyFProdPath, true).Single();
            // Without its read-only attribute the folder is no longer taken for the key.
            TestEnvironment.Run("chmod", "755 \"" + TestEnvironment.Context.UsbKeyRootPath + "\"");

            // The import checks the key while it runs and stops with this exception.
            Assert.Throws<Mivimex.IO.UsbKeyUnpluggedException>(() => DataCenter.ImportPbf(pbfInfo, null));
            Assert.False(DataCenter.IsDbExists);
        }

        [Fact]
        public void DossierChosenInTheSettingsIsReopenedAndKeptInSettingsIni()
        {
            TestEnvironment.MakePackage();
            TestEnvironment.MakePackage(id: "D002");
            ImportFromKey();
            // Both packages were imported, one dossier each.
            Assert.Equal(2, DataCenter.Dossiers.Count);

            // fParamDialog's dossier combo, then the main form reopening the database.
            DataCenter.CurrentDossier = DataCenter.Dossiers.Single(d => d.ID == "D002");
            DataCenter.OpenCurrentDb();
            Assert.Equal("Ferme D002", DataCenter.CurrentDb.Dossier.Nom);

            // Quitting closes the data center, which saves Settings.ini.
            DataCenter.Close();
            string ini = File.ReadAllText(Path.Combine(TestEnvironment.Context.AppBasePath, "Settings.ini"));
            // The current base is written under the file name that BuildDbFile gives for the
            // radical and the dossier.
            Assert.Contains("BaseCourante=" + DataCenter.BuildDbFile("MGW", "D002"), ini);
        }
    }
}
