/*
 * Covers support features on a sample dossier that the constructor imports from the key. These are
 * the support and rescue backups with restore, the after-sales key gate, hiding non-approved
 * inputs, help unpacking and browsing, and critical closing sent over the tray socket. Dialog
 * tests register UI callbacks first and then call the blocking ShowDialogEx, so each callback runs
 * in that dialog's loop and must close the form for the call to return. SaveIntervention and
 * HasIntervention open and close their own database, leaving it closed between steps.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Dravator.Framework;
using Dravator.Framework.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using Obmevo.Data;
using Obmevo.Forms;
using UIspw;
using Xunit;

namespace Obmevo.Tests
{
    public class SupportTests
    {
        private readonly Dossier _dossier;

        public SupportTests()
        {
            TestEnvironment.Reset();
            TestEnvironment.MakePackage();
            _dossier = DataTests.ImportFromKey();
        }

        private string SaveIntervention()
        {
            DataCenter.OpenCurrentDb();
            // Records an intervention on P1 and keeps its ID, then closes the database before the
            // backup calls that follow.
            string id = DataTests.Record(DataCenter.CurrentDb, "P1").ID;
            DataCenter.CloseCurrentDb();
            return id;
        }

        private static bool HasIntervention(string id)
        {
            Database db = DataCenter.OpenDb("MGW", "D001");
            try
            {
                return db.GetIntervention(id) != null;
            }
            finally
            {
                // Closing in finally releases the file even if GetIntervention throws, so the
                // restore can replace it.
                db.Close();
            }
        }

        [Fact]
        public void DatabaseGoesToSupportOnTheKeyAndARescueBringsItBack()
        {
            // The support copy must be a zip in the key's backup folder that holds D001.sdf.
            string support = DataCenter.BackupSupportDb("MGW", "D001", DateTime.Now);
            Assert.Equal(TestEnvironment.Context.UsbKeyBackupDbPath, Path.GetDirectoryName(support));
            using (var zip = new ZipFile(support))
            {
                Assert.NotNull(zip.GetEntry("D001.sdf"));
            }

            string saved = SaveIntervention();
            // The rescue copy is taken after the intervention is saved and before it is deleted,
            // so restoring it must bring the intervention back.
            DataCenter.BackupRescueDb("MGW", "D001", DateTime.Now);
            DataCenter.OpenCurrentDb();
            DataCenter.CurrentDb.DeleteInterventions();
            DataCenter.CloseCurrentDb();
            Assert.False(HasIntervention(saved));

            // Reset emptied the base folder, so the dossier folder holds only the rescue copy made
            // above, and First picks it.
            BddInfo rescue = BddInfo.GetInfos(DataCenter.BuildDbPath("MGW", "D001")).First();
            DataCenter.RestoreDb("MGW", "D001", rescue.Filename);

            Assert.True(HasIntervention(saved));
        }

        [Fact]
        public void AfterSalesGateRefusesATypedKey()
        {
            string keyAfterRefusal = null;
            UI.WhenShown<fSAVDialog>(f =>
            {
                // The key box is a private field, so it is read through reflection.
                var key = (TextBox)typeof(fSAVDialog).GetField("_keyText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                key.Text = "1234";
                // This is registered inside the dialog callback, so it answers only the confirm
                // shown after OK, by pressing its first BigButton.
                UI.WhenShown<fConfirm>(c => UI.Click(UI.All(c).OfType<BigButton>().First()));
                UI.Click(UI.All(f).OfType<BigResultBarOk>().Single().OkButton);
                // 500 ms after OK, the test records what is left in the key box and then cancels,
                // so ShowDialogEx returns Cancel.
                UI.After(500, () =>
                {
                    keyAfterRefusal = key.Text;
                    UI.Click(UI.All(f).OfType<BigButton>().First(b => b.InfoControl.Text == "Annuler"));
                });
            });

            Assert.Equal(DialogResult.Cancel, fSAVDialogBuilder.Instance.ShowDialogEx(true));
            Assert.Equal("", keyAfterRefusal);
        }

        [Fact]
        public void HidingNonApprovedProductsTakesThemOutOfTheInputsList()
        {
            DataCenter.OpenCurrentDb();
            Database db = DataCenter.CurrentDb;
            // Opens a new intervention on parcel P2, whose inputs list shows A5 until the
            // homologation display preference is set to Masquer.
            var journal = new fInterventionData(db, new BindingSource());
            journal.AddNew();
            journal.AddParcelles(new List<Parcelle> { db.GetParcelle("P2") });
            Assert.Contains(new fIntrantDialogData(journal).GetAppros(db.FamillesAppro), a => a.ID == "A5");

            db.Preference.TypeAffichageHomologation = PreferenceAffichage.Masquer;

            // A new fIntrantDialogData is built after the change, so the list is worked out again
            // under the new preference.
            Assert.DoesNotContain(new fIntrantDialogData(journal).GetAppros(db.FamillesAppro), a => a.ID == "A5");
        }

        [Fact]
        public void HelpIsUnpackedFromItsArchiveWhenTheHelpScreenShows()
        {
            Directory.CreateDirectory(TestEnvironment.Context.AppZippedHelpPath);
            // Writes an archive holding the single page Isa360.htm at the path the help screen
            // unpacks from.
            using (var zip = new ZipOutputStream(File.Create(TestEnvironment.Context.AppZippedHelpFile)))
            {
                zip.PutNextEntry(new ZipEntry("Isa360.htm"));
                byte[] page = Encoding.UTF8.GetBytes("<html><body>Aide</body></html>");
                zip.Write(page, 0, page.Length);
            }
            bool unpacked = false;
            // Checks 500 ms after the form shows that the page was extracted to AppHelpFile. After
            // the form closes, the test expects the zipped folder to be gone.
            UI.WhenShown<Dravator.Forms.fHelp>(f => UI.After(500, () =>
            {
                unpacked = File.Exists(TestEnvironment.Context.AppHelpFile);
                f.Close();
            }));

            Dravator.Forms.fHelpBuilder.Instance.ShowDialogEx(true);

            Assert.True(unpacked);
            Assert.False(Directory.Exists(TestEnvironment.Context.AppZippedHelpPath));
        }

        [Fact]
        public void HelpAndAboutPagesCompleteAndLeaveRetourEnabled()
        {
            Directory.CreateDirectory(TestEnvironment.Context.AppHelpPath);
            // Writes the page already unpacked, so this test does not depend on the archive.
            File.WriteAllText(TestEnvironment.Context.AppHelpFile, "<html><body><p>Aide</p></body></html>");
            var completed = new List<string>();
            string helpShown = null;
            bool helpReturnEnabled = false, aboutReturnEnabled = false, helpBackInPanel = false;
            UI.WhenShown<Dravator.Forms.fHelp>(f =>
            {
                Func<string, Control> field = name => (Control)typeof(Dravator.Forms.fHelp).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                var browser = (WebBrowser)field("webBrowser1");
                // Records the URL of each completed navigation; the final assert expects exactly
                // about:blank and then the help page, in that order.
                browser.DocumentCompleted += (s, e) => completed.Add(e.Url.ToString());
                UI.After(300, () =>
                {
                    helpShown = Convert.ToString(browser.Url);
                    helpReturnEnabled = field("_bbReturn").Enabled;
                    UI.Click(field("_bbApropos"));
                    aboutReturnEnabled = field("_bbReturn").Enabled;
                    UI.Click(field("_bbHelp"));
                    // After returning to help, the browser's bounds must fit inside its parent's
                    // client area.
                    helpBackInPanel = new Rectangle(Point.Empty, browser.Parent.ClientSize).Contains(browser.Bounds);
                    f.Close();
                });
            });

            Dravator.Forms.fHelpBuilder.Instance.ShowDialogEx(true);

            Assert.EndsWith("/Help/Isa360.htm", helpShown);
            Assert.True(helpReturnEnabled);
            Assert.True(aboutReturnEnabled);
            Assert.True(helpBackInPanel);
            Assert.Equal(new[] { "about:blank", helpShown }, completed);
        }

        [Fact]
        public void TrayCriticalClosingClosesTheStackedForms()
        {
            // The listener on loopback port 8000 plays the tray's side. The client connects to it,
            // and Program's private handler is wired to it the way Main wires it.
            var listener = new TcpListener(IPAddress.Loopback, 8000);
            listener.Start();
            var client = new SocketExchangeData(SocketExchangeData.SocketMode.Client, 8000, "*", new Control());
            try
            {
                // Program.Main's tray channel.
                MethodInfo handler = typeof(Program).GetMethod("_socketClient_DataReceived", BindingFlags.NonPublic | BindingFlags.Static);
                // CreateDelegate needs the handler's signature to match DataReceivedEvent exactly,
                // or it throws.
                client.DataReceived += (SocketExchangeData.DataReceivedEvent)Delegate.CreateDelegate(typeof(SocketExchangeData.DataReceivedEvent), handler);
                client.StartThread();
                using (TcpClient tray = listener.AcceptTcpClient())
                {
                    UI.WhenShown<fCalendar>(f =>
                    {
                        // Sends the newline-terminated text once the calendar shows. The handler
                        // must then close every stacked form, so ShowDialogEx returns Cancel and
                        // the stack ends empty.
                        byte[] message = Encoding.UTF8.GetBytes("CRITICALCLOSING\n");
                        tray.GetStream().Write(message, 0, message.Length);
                    });

                    Assert.Equal(DialogResult.Cancel, fCalendarBuilder.Instance.ShowDialogEx(DateTime.Today));
                    Assert.Empty(ActiveFormsStack.Instance.FormsStack);
                }
            }
            finally
            {
                // Runs in finally so the socket and port 8000 are freed even when an assert fails.
                client.CloseConnection();
                listener.Stop();
            }
        }
    }
}
