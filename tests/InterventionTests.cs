/*
 * Tests of the intervention journal's data class, fInterventionData, against the imported sample.
 * They cover a full round trip (record, read back, edit, save again, delete), the refusal of an
 * intervention without a plot, and browsing the journal in date order. The constructor gives each
 * test its own freshly imported sample. Count reads the number of table rows through the database
 * manager, so the assertions look at what was stored and not at what the journal holds.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Obmevo.Data;
using Obmevo.Forms;
using Obmevo.Utils;
using Xunit;

namespace Obmevo.Tests
{
    public class InterventionTests
    {
        private readonly Database _db;

        /// <summary>
        /// xUnit runs the constructor before each test, so no intervention is carried from one test
        /// to the next.
        /// </summary>
        public InterventionTests()
        {
            _db = DataTests.OpenSample();
        }

        /// <summary>The journal as fIntervention binds it.</summary>
        private fInterventionData Journal()
        {
            return new fInterventionData(_db, new BindingSource());
        }

        /// <summary>
        /// GetCount is called inside an opened connection, the same way as in DataTests.
        /// </summary>
        private int Count<T>()
        {
            using (_db.Manager.GetOpenedConnection())
            {
                return _db.Manager.GetCount<T>();
            }
        }

        [Fact]
        public void InterventionIsRecordedSavedAgainAndDeletedWithItsPlotsAndInputs()
        {
            DataTests.Record(_db, "P1", "A1");

            // A new journal reads from the database, so the checks below look at stored values.
            fInterventionData back = Journal();
            Assert.Equal(1, back.Count);
            Assert.Equal("1", back.Intervention.IDOperation);
            Assert.Equal("P1", back.InterventionParcelles[0].IDParcelle);
            // The worked surface defaults to the plot's area, which is 12.5 for P1 in the sample.
            Assert.Equal(12.5f, back.InterventionParcelles[0].SurfaceTravaillee);
            Assert.Equal("A1", back.InterventionAppros[0].IDAppro);

            back.InterventionAppros[0].Dose = 2f;
            back.UpdateQuantiteAppro(back.InterventionAppros[0]);
            Assert.True(back.SaveChanges());
            Assert.Equal(1, Count<Intervention>());
            Assert.Equal(1, Count<InterventionParcelle>());
            Assert.Equal(1, Count<InterventionAppro>());
            // Dose 2 on P1's 12.5 worked area gives the quantity 2 × 12.5 = 25, read back through
            // a new journal.
            Assert.Equal(25f, Journal().InterventionAppros[0].Quantite);

            // A change of the header alone is an edit too.
            back.Intervention.IDOperation = "3";
            Assert.True(back.SaveChanges());
            Assert.Equal("3", Journal().Intervention.IDOperation);

            // The intervention's plot and input rows go with it.
            Assert.True(back.RemoveCurrent());
            Assert.Equal(0, Count<Intervention>());
            Assert.Equal(0, Count<InterventionParcelle>());
            Assert.Equal(0, Count<InterventionAppro>());
        }

        [Fact]
        public void InterventionWithoutPlotIsRefusedAndNothingIsWritten()
        {
            fInterventionData data = Journal();
            data.AddNew();
            data.Intervention.IDOperation = "1";
            data.AddAppros(_db.GetAppros(new List<string> { "A2" }));

            // The warning's message is the resource key, not a translated text.
            var warning = Assert.Throws<PlotWarning>(() => data.SaveChanges());

            Assert.Equal("Intervention.sValidationPlotRequired", warning.Message);
            Assert.Equal(0, Count<Intervention>());
            Assert.Equal(0, Count<InterventionAppro>());
        }

        [Fact]
        public void JournalIsBrowsedByDate()
        {
            fInterventionData data = Journal();
            // They are saved on the 20th and then on the 10th, so the order checked below comes
            // from the dates and not from the order of saving.
            foreach (var date in new[] { new System.DateTime(2026, 3, 20), new System.DateTime(2026, 3, 10) })
            {
                data.AddNew();
                data.Intervention.IDOperation = "1";
                data.Intervention.Date = date;
                data.AddParcelles(new List<Parcelle> { _db.GetParcelle("P1") });
                Assert.True(data.SaveChanges());
            }

            fInterventionData journal = Journal();
            // MoveFirst may return false when the journal is already on its first record, so
            // position 0 is accepted too.
            Assert.True(journal.MoveFirst() || journal.Position == 0);
            Assert.Equal(10, journal.Intervention.Date.Day);
            Assert.True(journal.MoveNext());
            Assert.Equal(20, journal.Intervention.Date.Day);
            // There are only two records, so moving past the second fails.
            Assert.False(journal.MoveNext());
            Assert.True(journal.MovePrevious());
            Assert.Equal(10, journal.Intervention.Date.Day);
        }
    }
}
