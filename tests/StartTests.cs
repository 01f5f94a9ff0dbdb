/*
 * Drives the program's start-up import through reflection and answers its dialogs from timers
 * registered before the blocking call. ImportPbf calls the private static Program.ImportPbf and
 * rethrows the inner exception, so asserts see the real exception type. AcceptImport queues a
 * "Oui" answer for the confirm dialog and a close for the synchronisation dialog. The constructor
 * resets the environment, so each test starts with no database and an empty key.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using Obmevo.Forms;
using Obmevo.Utils;
using UIspw;
using Xunit;

namespace Obmevo.Tests
{
    public class StartTests
    {
        public StartTests()
        {
            TestEnvironment.Reset();
        }

        /// <summary>Program.ImportPbf, the start's import of a new package from the key.</summary>
        internal static void ImportPbf()
        {
            // The method is private and is looked up by name, so renaming it leaves import null
            // here.
            MethodInfo import = typeof(Program).GetMethod("ImportPbf", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                import.Invoke(null, null);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the target throws in TargetInvocationException, so the
                // inner exception is rethrown to let Assert.Throws<Warning> match.
                throw e.InnerException;
            }
        }

        /// <summary>Accepts the import question, then closes the synchronisation dialog once it is done.</summary>
        internal static void AcceptImport()
        {
            UI.WhenShown<fConfirm>(f => UI.Click(UI.All(f).OfType<BigButton>().First(b => b.InfoControl.Text == "Oui")));
            UI.WhenShown<fSynchroDialog>(WaitAndClose);
        }

        private static void WaitAndClose(fSynchroDialog dialog)
        {
            // Polls every 100 ms until the OK button becomes enabled. The timer stops before the
            // click, so the button is clicked only once.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                BigButton ok = UI.All(dialog).OfType<BigResultBarOk>().Single().OkButton;
                if (!ok.Enabled) return;
                timer.Stop();
                UI.Click(ok);
            };
            timer.Start();
        }

        [Fact]
        public void StartImportsTheKeysPackageAndOpensTheMainFormOnIt()
        {
            TestEnvironment.MakePackage();
            AcceptImport();

            // ImportPbf blocks in its modal dialogs, and the timers from AcceptImport fire inside
            // their message loops.
            ImportPbf();
            Assert.True(DataCenter.IsDbExists);
            DataCenter.OpenCurrentDb();

            string shownDossier = null;
            int operations = 0;
            // Reads the values while the form is open, then CloseCritically closes it so
            // ShowDialogEx can return.
            UI.WhenShown<fIntervention>(f =>
            {
                shownDossier = DataCenter.CurrentDb.Dossier.ID;
                // Counts the items in the first BigComboBox found, which the sample package is
                // expected to fill with 5.
                operations = UI.All(f).OfType<BigComboBox>().First().ComboBox.Items.Count;
                f.CloseCritically();
            });
            fInterventionBuilder.Instance.ShowDialogEx(true);

            Assert.Equal("D001", shownDossier);
            Assert.Equal(5, operations);
        }

        [Fact]
        public void StartWithNoPackageAndNoDatabaseWarns()
        {
            // MakePackage is not called here, so there is no package on the key.
            var warning = Assert.Throws<Warning>(() => ImportPbf());

            Assert.Equal("General.sPbfNotFoundCaption", warning.Caption);
            Assert.False(DataCenter.IsDbExists);
        }
    }
}
