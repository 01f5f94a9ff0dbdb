/*
 * Exercises the SQL CE mapping layer on a throwaway database file, using a mapped row class, a
 * schema built from a script, and a database subclass that ties the two together. xUnit builds a
 * new instance for each fact, so each test gets its own temporary folder, made in the constructor
 * and deleted with its contents in Dispose. The first test creates, fills, reopens and reads a
 * database, and checks that creating it again is refused. The second test checks what a duplicate
 * primary key raises.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Text;
using Mivimex.Data;
using Mivimex.Data.Mapping;
using Xunit;

namespace Obmevo.Tests
{
    /// <summary>
    /// Maps to the Plot table that TestSchema's script creates. The script's Ordre column has no
    /// property here, so inserts never set it and it keeps its default.
    /// </summary>
    [DbTable(Name = "Plot")]
    public class DbPlot
    {
        /// <summary>
        /// Matches the NVARCHAR(10) NOT NULL PRIMARY KEY column, which the duplicate-key test
        /// relies on.
        /// </summary>
        [DbColumn(PrimaryKey = true)]
        public string ID { get; set; }

        [DbColumn]
        public string Nom { get; set; }

        [DbColumn]
        public float Surface { get; set; }

        [DbColumn]
        public bool Active { get; set; }

        [DbColumn]
        public DateTime Semis { get; set; }
    }

    public class SqlCeTests : IDisposable
    {
        /// <summary>
        /// Versions compare by Value alone. CompareTo casts its argument to TestVersion, so
        /// comparing with any other version type throws InvalidCastException, and Equals holds
        /// exactly when CompareTo gives 0.
        /// </summary>
        private class TestVersion : DbSchemaVersion
        {
            public int Value;
            public override bool Equals(DbSchemaVersion other) { return CompareTo(other) == 0; }
            public override int CompareTo(DbSchemaVersion other) { return Value.CompareTo(((TestVersion)other).Value); }
        }

        private class TestSchema : DbSchema
        {
            /// <summary>
            /// The script's second batch creates the version table and stores 1, the value
            /// RequiredVersion asks for. Ordre gets DEFAULT 7, which the first test reads back for
            /// a row that never set it.
            /// </summary>
            private const string Script =
                "CREATE TABLE Plot (ID NVARCHAR(10) NOT NULL PRIMARY KEY, Nom NVARCHAR(30),\r\n" +
                "  Surface REAL, Active BIT, Semis DATETIME, Ordre INT NOT NULL DEFAULT 7)\r\nGO\r\n" +
                "-- version\r\nCREATE TABLE TestVersion (Value INT)\r\ngo\r\nINSERT INTO TestVersion (Value) VALUES (1)\r\n";

            public override DbSchemaVersion RequiredVersion { get { return new TestVersion { Value = 1 }; } }

            protected override void BuildSchemaCore(DbManager manager)
            {
                // The text is turned into UTF-8 bytes in a memory stream so it reaches
                // ExecuteScript as a stream.
                manager.ExecuteScript(new MemoryStream(Encoding.UTF8.GetBytes(Script)));
            }

            /// <summary>
            /// Returns null when the query throws, as it does before the TestVersion table exists.
            /// The (int) cast needs the scalar to be a boxed int, which an INT column gives.
            /// </summary>
            public override DbSchemaVersion GetCurrentVersion(DbManager manager)
            {
                try
                {
                    return new TestVersion { Value = (int)manager.ExecuteScalar("SELECT Value FROM TestVersion") };
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private class TestDatabase : SqlCeDatabase
        {
            protected override DbSchema GetSchema() { return new TestSchema(); }
        }

        /// <summary>
        /// Each folder has a fresh GUID name, so databases from different tests never share a path.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public SqlCeTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // The recursive delete also removes the .sdf files; each test's using blocks have
            // disposed its databases by this point.
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void DatabaseIsCreatedFilledReadAndReopened()
        {
            var path = Path.Combine(_folder, "FR1.sdf");
            var semis = new DateTime(2026, 3, 15);

            using (var db = new TestDatabase())
            {
                db.Create(path, false);
                // P2 leaves Active, Semis and the unmapped Ordre unset, and the later asserts read
                // those defaults back.
                db.Manager.Insert(
                    new DbPlot { ID = "P1", Nom = "Les Prés", Surface = 12.5f, Active = true, Semis = semis },
                    new DbPlot { ID = "P2", Nom = "La Côte", Surface = 3f });
            }

            // Creating it again without overwrite is refused and leaves it as it was.
            using (var db = new TestDatabase())
            {
                // The file already exists and overwrite is false, so Create must throw.
                Assert.Throws<InvalidOperationException>(() => db.Create(path, false));
            }

            using (var db = new TestDatabase())
            {
                db.Open(path);
                var plots = db.Manager.GetList<DbPlot>("SELECT * FROM Plot ORDER BY ID");

                Assert.Equal(2, db.Manager.GetCount<DbPlot>());
                Assert.Equal(2, plots.Count);
                Assert.Equal("Les Prés", plots[0].Nom);
                // 12.5 is exactly representable as a float, so an exact Equal is sound.
                Assert.Equal(12.5f, plots[0].Surface);
                Assert.True(plots[0].Active);
                Assert.Equal(semis, plots[0].Semis);
                Assert.False(plots[1].Active);
                // The column the insert does not set takes its default.
                Assert.Equal(7, db.Manager.GetValue("Ordre", "Plot", "ID = @ID", "P2"));
            }
        }

        [Fact]
        public void DuplicateKeyRaisesErrorWithTheTableName()
        {
            using (var db = new TestDatabase())
            {
                db.Create(Path.Combine(_folder, "FR2.sdf"), false);
                db.Manager.Insert(new DbPlot { ID = "P1" });

                // This reuses key P1, so the insert breaks the primary key.
                var e = Assert.Throws<SqlCeException>(() => db.Manager.Insert(new DbPlot { ID = "P1", Nom = "Autre" }));

                // The native error number is compared as given, and the first error parameter must
                // carry the table name.
                Assert.Equal(25920, e.NativeError);
                Assert.Equal("Plot", e.Errors[0].ErrorParameters[0]);
                // The failed insert must leave only the first row.
                Assert.Equal(1, db.Manager.GetCount<DbPlot>());
            }
        }
    }
}
