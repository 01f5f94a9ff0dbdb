/*
 * Tests of the products made on the box through fCreateIntrantDialogData: a fertiliser saved with
 * its contents, a name that is taken refused, and deletion allowed only for a product that no
 * intervention uses. Fertiliser fills and saves a product in family "2", measured in KG, with N at
 * 27 and S at 3. Each test works on a freshly imported sample that has no products made on the
 * box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Obmevo.Data;
using Obmevo.Forms;
using Obmevo.Utils;
using Xunit;

namespace Obmevo.Tests
{
    public class OwnInputTests
    {
        private readonly Database _db;

        public OwnInputTests()
        {
            _db = DataTests.OpenSample();
        }

        /// <summary>The products made on the box, as fCreateIntrantDialog binds them.</summary>
        private fCreateIntrantDialogData Dialog()
        {
            return new fCreateIntrantDialogData(_db, new BindingSource(), new List<InterventionAppro>());
        }

        private static Appro Fertiliser(fCreateIntrantDialogData data, string name)
        {
            data.AddNew();
            data.Appro.Nom = name;
            data.Appro.IDFamille = "2";
            data.Appro.IDUnite = "KG";
            data.ApproFertilisant.TeneurN = 27f;
            data.ApproFertilisant.TeneurS = 3f;
            Assert.True(data.SaveChanges());
            return data.Appro;
        }

        [Fact]
        public void FertiliserMadeOnTheBoxIsSavedWithItsContents()
        {
            Appro made = Fertiliser(Dialog(), "Engrais maison");

            // GetApprosBox lists only the products made on the box; the sample has none, so the
            // one just saved must be the only one.
            Appro back = Dialog().Db.GetApprosBox().Single();
            Assert.Equal("Engrais maison", back.Nom);
            // Products made on the box have their own origin, unlike the PC ones checked in
            // DataTests.
            Assert.Equal(OrigineEnum.Isa360, back.OrigineEnum);
            ApproFertilisant contents = _db.GetApproFertilisant(made.ID);
            Assert.Equal(27f, contents.TeneurN);
            Assert.Equal(3f, contents.TeneurS);
        }

        [Fact]
        public void NameOfAnotherProductInOtherCaseIsRefused()
        {
            fCreateIntrantDialogData data = Dialog();
            data.AddNew();
            // The spaces and the case differ from the name that is taken, and the caption checked
            // below shows the save still counts it as existing.
            data.Appro.Nom = " herbix ";
            data.Appro.IDFamille = "2";
            data.Appro.IDUnite = "KG";

            var warning = Assert.Throws<Warning>(() => data.SaveChanges());

            Assert.Equal("CreateIntrantDialog.sExistNameCaption", warning.Caption);
            // The refused save wrote nothing.
            Assert.Empty(_db.GetApprosBox());
        }

        [Fact]
        public void ProductUsedByAnInterventionCannotBeDeletedAnUnusedOneCan()
        {
            fCreateIntrantDialogData data = Dialog();
            Appro used = Fertiliser(data, "Engrais utilise");
            DataTests.Record(_db, "P1", used.ID);
            Appro unused = Fertiliser(data, "Engrais libre");

            data = Dialog();
            // Whichever product the new dialog shows first, the flag must match whether it is the
            // one used.
            Assert.True(data.IsInIntervention == (data.Appro.ID == used.ID));
            data.MoveNext();
            // Only two products exist, so after MoveNext the dialog is on the unused one, and the
            // used one came first.
            Assert.Equal(unused.ID, data.Appro.ID);
            Assert.False(data.IsInIntervention);
            Assert.True(data.RemoveCurrent());

            Assert.Equal(new[] { used.ID }, _db.GetApprosBox().Select(a => a.ID).ToArray());
            // Deleting the product also deletes its fertiliser contents.
            Assert.Null(_db.GetApproFertilisant(unused.ID));
            // Only the used product is left, so a new dialog shows it first, and it is flagged.
            Assert.True(Dialog().IsInIntervention);
        }
    }
}
