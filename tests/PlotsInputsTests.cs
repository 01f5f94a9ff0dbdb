/*
 * Tests that fill a new intervention the way the choosing dialogs do, checking worked areas, dose,
 * quantity and entry alerts. The constructor opens the sample and starts an unsaved intervention
 * with operation "1". AddPlots and AddInput go through the data classes of the plot and product
 * dialogs before adding to the journal, so they only pick what those dialogs offer. TickFilter
 * shows a real dialog, ticks one filter row and returns the rows its grid lists after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using Obmevo.Forms;
using UIspw;
using Xunit;

namespace Obmevo.Tests
{
    public class PlotsInputsTests
    {
        private readonly Database _db;
        private readonly fInterventionData _data;

        public PlotsInputsTests()
        {
            _db = DataTests.OpenSample();
            _data = new fInterventionData(_db, new BindingSource());
            _data.AddNew();
            _data.Intervention.IDOperation = "1";
        }

        /// <summary>The plots fParcelleDialog lists with its filters as they open, by name.</summary>
        private void AddPlots(params string[] ids)
        {
            // The dialog's opening filters are its campaign and all its farms and crops, and the
            // ids then pick among the plots it lists.
            var dialog = new fParcelleDialogData(_data);
            List<Parcelle> plots = dialog.GetParcelles(dialog.Campagne, dialog.GetExploitations(), dialog.GetCultures());
            _data.AddParcelles(plots.Where(p => ids.Contains(p.ID)).ToList());
        }

        /// <summary>The products fIntrantDialog offers, as it returns them.</summary>
        private InterventionAppro AddInput(string id)
        {
            var dialog = new fIntrantDialogData(_data);
            // Single throws if the dialog does not offer the product.
            Appro appro = dialog.GetAppros(_db.FamillesAppro).Single(a => a.ID == id);
            _data.AddAppros(new List<Appro> { appro });
            // The journal's own line is returned, so later changes to the dose apply to the
            // intervention.
            return _data.InterventionAppros.Single(ia => ia.IDAppro == id);
        }

        private List<TypeAlerteSaisie> Alerts(InterventionAppro input)
        {
            _data.CheckAlertesAppro(input);
            // When the cache has no alerts for the input, an empty list takes the place of null.
            List<AlerteSaisie> alerts = _data.CacheIntervention.GetAlertesAppro(input) ?? new List<AlerteSaisie>();
            return alerts.Select(a => a.TypeAlerte).ToList();
        }

        /// <summary>Ticks the filter's row in the dialog as it shows and hands back what its grid lists then.</summary>
        private IEnumerable TickFilter<TForm>(BuilderTypeWithActiveFormsStack builder, string filter, Func<object, bool> row, string grid) where TForm : Form
        {
            IEnumerable listed = null;
            // The handler is registered before ShowDialogEx, which does not return until the form
            // closes.
            UI.WhenShown<TForm>(f =>
            {
                // Reflection reads the form's private fields by name.
                Func<string, object> field = name => typeof(TForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                ((ListView)field(filter)).Items.Cast<ListViewItem>().Single(i => row(i.Tag)).Checked = true;
                UI.After(200, () =>
                {
                    // The grid's data source is read in the callback given with 200, then the form
                    // is closed, which lets ShowDialogEx return.
                    listed = (IEnumerable)((BigDataGrid)field(grid)).DataSource;
                    f.Close();
                });
            });
            object result = null;
            builder.ShowDialogEx(_data, ref result);
            return listed;
        }

        [Fact]
        public void TickedFilterListsItsRowsAtOnce()
        {
            // Ticking the BLE crop lists P1 alone.
            IEnumerable plots = TickFilter<fParcelleDialog>(fParcelleDialogBuilder.Instance, "_culturesList", c => ((Culture)c).ID == "BLE", "_parcellesBigGrid");
            Assert.Equal(new[] { "P1" }, plots.Cast<Parcelle>().Select(p => p.ID));

            IEnumerable inputs = TickFilter<fIntrantDialog>(fIntrantDialogBuilder.Instance, "_famillesList", f => ((FamilleAppro)f).ID == "3", "_approsBigGrid");
            Assert.Equal(new[] { "A5" }, inputs.Cast<Appro>().Select(a => a.ID));
        }

        [Fact]
        public void PlotsChosenAndInputAddedGetTheirAreasDoseAndQuantity()
        {
            AddPlots("P1", "P2");
            // The worked areas are the plots' areas: 12.5 + 7.25 = 19.75.
            Assert.Equal(new[] { 12.5f, 7.25f }, _data.InterventionParcelles.Select(p => p.SurfaceTravaillee).ToArray());
            Assert.Equal(19.75f, _data.GetSurfacesTravaillees());

            InterventionAppro input = AddInput("A1");
            Assert.Equal("C1", input.IDCible);
            // The input gets a default target and dose, and its quantity is 2 × 19.75 = 39.5.
            Assert.Equal(2f, input.Dose);
            Assert.Equal(39.5f, input.Quantite);

            input.Dose = 3f;
            _data.UpdateQuantiteAppro(input);
            // 3 × 19.75 = 59.25.
            Assert.Equal(59.25f, input.Quantite);
        }

        [Fact]
        public void EntryAlertsFollowApprovalMixtureAndDose()
        {
            AddPlots("P1");
            InterventionAppro herbicide = AddInput("A1");
            Assert.Empty(Alerts(herbicide));

            herbicide.Dose = 3f;
            Assert.Contains(TypeAlerteSaisie.ApproDoseHomologuee, Alerts(herbicide));

            InterventionAppro sameRisk = AddInput("A4");
            // A4 is one of the products listed as a risk with A1 (see DataTests), so adding it
            // beside A1 raises the mixture alert.
            Assert.Contains(TypeAlerteSaisie.ApproMelange, Alerts(sameRisk));

            AddPlots("P2");
            InterventionAppro fungicide = AddInput("A5");
            Assert.Contains(TypeAlerteSaisie.ApproHomologation, Alerts(fungicide));
        }
    }
}
