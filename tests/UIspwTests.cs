/*
 * Checks the touch widget library by itself: the message box, the calendar and the data grid. The
 * dialog tests register a UI.WhenShown callback before the blocking Show call, and the callback
 * closes the dialog by clicking one of its buttons. The grid test instead shows a plain form and
 * clicks cells directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using UIspw;
using Xunit;

namespace Obmevo.Tests
{
    public class UIspwTests
    {
        [Fact]
        public void MessageBoxReturnsTheButtonPressed()
        {
            UI.WhenShown<fConfirm>(f => UI.Click(UI.All(f).OfType<BigButton>().First(b => b.InfoControl.Text == "Non")));

            Assert.Equal(DialogResult.No, BigMessageBox.Show("Supprimer l'intervention ?", "Question", fConfirm.ResultBarType.YesNo));
            // Once the box closes, no form may remain on the active forms stack.
            Assert.Empty(ActiveFormsStack.Instance.FormsStack);
        }

        [Fact]
        public void CalendarHandsTheDayChosenBack()
        {
            var shown = new DateTime(2026, 3, 10);
            // Picks the day button whose Tag equals five days after the shown date, which must
            // come back both as OK and as the result.
            UI.WhenShown<fCalendar>(f => UI.Click(UI.All(f).OfType<BigButton>().First(b => Equals(b.Tag, shown.AddDays(5)))));

            object result = null;
            DialogResult dialogResult = fCalendarBuilder.Instance.ShowDialogEx(shown, ref result);

            Assert.Equal(DialogResult.OK, dialogResult);
            Assert.Equal(shown.AddDays(5), result);
        }

        [Fact]
        public void CalendarCancelledHandsNoDateBack()
        {
            UI.WhenShown<fCalendar>(f => UI.Click(UI.All(f).OfType<BigButton>().First(b => b.Text == "Annuler")));

            object result = null;
            Assert.Equal(DialogResult.Cancel, fCalendarBuilder.Instance.ShowDialogEx(DateTime.Today, ref result));
            // Cancelling must leave the ref result null.
            Assert.Null(result);
        }

        private class Row
        {
            public string Nom { get; set; }
        }

        [Fact]
        public void DataGridBindsAListAndReportsTheRowsTouched()
        {
            using (var form = new Form { Width = 800, Height = 600 })
            {
                var column = new BigDataGridTextBoxColumn { MemberName = "Nom", HeaderText = "Nom", Width = 300, ReadOnly = true };
                // MultiRow selection is used. The assertions expect clicks on rows 1, 2 and 1 to
                // report those three indexes, and the second click on row 1 to leave row 2 alone
                // selected.
                var grid = new BigDataGrid(form, new BigDataGridColumn[] { column }) { SelectionMode = BigDataGrid.SelectionType.MultiRow };
                var rows = new List<Row> { new Row { Nom = "Nord" }, new Row { Nom = "Sud" }, new Row { Nom = "Est" } };
                grid.DataSource = rows;
                var changes = new List<int>();
                grid.SelectionChanged += (s, e) => changes.Add(e.ItemIndex);
                form.Show();

                Assert.Equal(3, grid.GetItemCount());
                // A cell found by member name exposes a BigTextBox whose text is the bound value.
                Assert.Equal("Sud", ((BigTextBox)grid.GetCell(1, "Nom").Control).TextBox.Text);

                UI.Click(grid.GetCell(1, 0).Control);
                UI.Click(grid.GetCell(2, 0).Control);
                UI.Click(grid.GetCell(1, 0).Control);

                Assert.Equal(new[] { 1, 2, 1 }, changes);
                Assert.Equal(new object[] { rows[2] }, grid.GetSelectedItems());
            }
        }
    }
}
