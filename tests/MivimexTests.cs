/*
 * Tests of the Mivimex library: reading a tab-separated table with a header into objects mapped by
 * attributes, and saving and reloading an INI file. CsvPlot is the mapping: the header names pick
 * the columns, whatever their order, and COUNT may be missing. Tsv turns a string into the UTF-8
 * stream the reader takes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Mivimex.Csv;
using Mivimex.Data;
using Mivimex.Data.Mapping;
using Mivimex.IO;
using Xunit;

namespace Obmevo.Tests
{
    [CsvTable(Name = "PLOT.tsv")]
    public class CsvPlot
    {
        /// <summary>
        /// With no Name given, the header matched is ID, as the tables in the tests show.
        /// </summary>
        [CsvColumn]
        public string ID { get; set; }

        [CsvColumn(Name = "NAME")]
        public string Nom { get; set; }

        [CsvColumn(Name = "AREA")]
        public double Surface { get; set; }

        /// <summary>
        /// A table without a COUNT column still reads, and the property keeps 0.
        /// </summary>
        [CsvColumn(Name = "COUNT", Optional = true)]
        public int Nombre { get; set; }
    }

    public class MivimexTests
    {
        private static Stream Tsv(string text)
        {
            // UTF-8 bytes, so the accented names read back unchanged.
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        [Fact]
        public void TabSeparatedTableWithHeaderIsReadIntoMappedObjects()
        {
            // Columns in another order than the mapping, one unmapped column and a missing optional one.
            var tsv = "AREA\tOTHER\tNAME\tID\r\n12.5\tx\tLes Prés\tP1\r\n3\ty\tLa Côte\tP2\r\n";

            // With the invariant culture the point is the decimal separator, so 12.5 reads as
            // twelve and a half.
            var list = DataHelper.GetList<CsvPlot>(Tsv(tsv), new CsvSettings(true), CultureInfo.InvariantCulture);

            Assert.Equal(2, list.Count);
            Assert.Equal("P1", list[0].ID);
            Assert.Equal("Les Prés", list[0].Nom);
            Assert.Equal(12.5, list[0].Surface);
            Assert.Equal(0, list[0].Nombre);
            Assert.Equal("La Côte", list[1].Nom);
            Assert.Equal(3.0, list[1].Surface);

            // A blank line after the last row ends the table.
            Assert.Equal(2, DataHelper.GetList<CsvPlot>(Tsv(tsv + "\r\n"), new CsvSettings(true), CultureInfo.InvariantCulture).Count);
        }

        [Fact]
        public void BadNumberInATableFailsTheRead()
        {
            var tsv = "ID\tNAME\tAREA\r\nP1\tLes Prés\tbeaucoup\r\n";

            // Any exception type will do; the test only asks that the bad number makes the read
            // fail.
            Assert.ThrowsAny<Exception>(() => DataHelper.GetList<CsvPlot>(Tsv(tsv), new CsvSettings(true), CultureInfo.InvariantCulture));
        }

        [Fact]
        public void IniFileKeepsSectionsAndKeysAcrossSaveAndLoad()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            try
            {
                var ini = new IniFile(path);
                ini["General", "BaseCourante"] = "FR123";
                // A value that contains '=' must come back whole.
                ini["General", "Url"] = "a=b";
                ini["Autre", "X"] = "1";
                ini.Save();

                var back = new IniFile(path);
                // The lookup ignores the case of the section and the spaces around the key.
                Assert.Equal("FR123", back["general", " BaseCourante "]);
                Assert.Equal("a=b", back["General", "Url"]);
                Assert.Null(back["General", "Absent"]);
                Assert.True(back.Contains("Autre", "X"));

                // Setting a key to null removes it.
                back["Autre", "X"] = null;
                Assert.False(back.Contains("Autre", "X"));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
