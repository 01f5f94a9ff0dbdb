using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Lanlavik;
using Lanlavik.Progiciel.Windows.Forms;
using Lanlavik.Windows.Forms;
using Dravator.Framework;
using Dravator.Framework.Drawing;
using Dravator.Framework.IO;
using Dravator.Framework.Windows.Forms;
using Obmevo.Data;
using Obmevo.Forms;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;
using Mivimex.Logging;
using UIspw;
using UIspw.Theme;

namespace Obmevo
{
    /// <summary>
    /// Entry point. It imports farm files, opens the database and runs the intervention form, and
    /// it handles tray messages.
    /// </summary>
    static class Program
    {
        #region Champs
        internal static BigSplashScreen SplashScreen;

        #endregion

        #region Delegate used by system tray to tell app to do something

        /// <summary>
        /// Delegate used by system tray to tell the application to close because another instance application is launched.
        /// </summary>
        public delegate void CloseCriticallyDelegate();
        /// <summary>
        /// Delegate used by system tray to tell the application to handle the treatment of an Alt+Tab key sequence.
        /// </summary>
        public delegate void SwitchAppTreatmentDelegate();
        #endregion

        #region Event used by socket client to transmit message required a treatment into the application
        /// <summary>
        /// Socket client to registrer for data required treatment (ALTTAB, CRITICALCLOSING)
        /// </summary>
        private static SocketExchangeData _socketClient = null;

        /// <summary>
        /// Control to call by socket client to get treatment back in the main thread.
        /// </summary>
        private static Control _socketMaintenor = new Control();

        #endregion
        #region Methods

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            // Returning here skips the finally block below, which closes what this start opens.
            if (ApplicationManager.IsApplicationAlreadyLaunched())
                return;

            try
            {
                // Set before ApplicationManager.Initialize, which reads AppContext.Instance.
                StringResources.Instance = new AppStringResources();
                AppContext.Instance = new AppContext(true);

                // Logs and shows exceptions from any thread. The process still terminates
                // afterwards.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                ApplicationManager.Initialize(AppContext.Instance.AppRadical);
                ApplicationManager.Instance.ManageFolder = false;

                AppThemeDefinitions.DefineThemes();

                // Intit du socket d'écoute des messages venant du system tray
                _socketClient = new SocketExchangeData(SocketExchangeData.SocketMode.Client, 8000, "*", _socketMaintenor);
                _socketClient.DataReceived += new SocketExchangeData.DataReceivedEvent(_socketClient_DataReceived);
                _socketClient.StartThread();

                // Initialisations spécifiques à l'application
                BigControlBase.LongClickDuration = 600;
                BigLargeKeyboardManager.AlphaKeyboardType = ApplicationResources.Instance.GetString("General.sAlphaKeyboardType");

                // Logo de lancement.
                SplashScreen = new BigSplashScreen(new List<IDrawable> { AlphaImage.GetAlphaImageFromApplicationResource("Isa_Welcome_PV.png") },
                        AppContext.Instance.AppName, AppContext.Instance.AppYear, AppContext.Instance.AppDescription, AppContext.Instance.AppCopyright);
                SplashScreen.ShowSplash(500);

                // Chargement de la base de données.
                DataCenter.Initialize();

                // Importation dossier provenant du PBC sur la clef USB.
                ActionHelper.Execute(() => ImportPbf());

                // Reached when no database existed and none was imported, or when the import was
                // declined. The app then ends without showing the main form.
                if (!DataCenter.IsDbExists)
                {
                    Application.Exit();
                    return;
                }

                DataCenter.OpenCurrentDb();

                // Modal call. Main continues to the finally block only after this form closes.
                fInterventionBuilder.Instance.ShowDialogEx(true);
            }
            catch (Exception ex)
            {
                Logger.Instance.LogException(ex);
                MsgHelper.ShowException(ex);
            }
            finally
            {
                // Runs on normal end, on error and on the early returns above.
                DataCenter.Close();

                // Arrêt du socket d'écoute en cas d'erreur
                if (_socketClient != null)
                    _socketClient.CloseConnection();

                if (SplashScreen != null && !SplashScreen.IsDisposed)
                    SplashScreen.HideSplash();
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = e.ExceptionObject as Exception;
            if (ex != null)
            {
                Logger.Instance.LogException(ex);
                MsgHelper.ShowException(ex);
            }
        }
        /// <summary>
        /// Handle data sent by socket server
        /// </summary>
        /// <param name="data">string sent by socket</param>
        private static void _socketClient_DataReceived(string data)
        {
            // You are required to close in a criticaly way
            if (data.Trim().ToUpper().CompareTo("CRITICALCLOSING") == 0)
            {
                // Before close solution topmost, close the large keyboard else it will not appear
                BigLargeKeyboardManager.CloseBigLargeKeyboardPrematurely();

                // Treat all form on the stack if is not empty
                while (ActiveFormsStack.Instance.FormsStack.Count > 0)
                {
                    // Pops the top form first, so each form closes before the ones beneath it.
                    // Every stacked form must implement ICriticalClosingForm, or the cast throws.
                    Form formToClose = ActiveFormsStack.Instance.FormsStack.Pop();
                    // Invoke runs CloseCritically on the form's thread and waits for it to finish.
                    formToClose.Invoke(new CloseCriticallyDelegate(((ICriticalClosingForm)formToClose).CloseCritically));
                    // Yields the rest of the time slice before the next form.
                    Thread.Sleep(0);
                }
            }
            else
            {
                // For example, with AppRootPath C:\App\Bin the message must start with
                // "ALTTAB|C:\APP", compared in upper case.
                string check = "ALTTAB|" + Path.GetDirectoryName(AppContext.Instance.AppRootPath);
                check = check.ToUpper();
                // Ignored when no form is stacked. Messages matching neither pattern are ignored
                // too.
                if (data.Trim().ToUpper().StartsWith(check) && ActiveFormsStack.Instance.FormsStack.Count > 0)
                // If the data contains the right directory for the solution galerie
                // You are required to do the Alt Tab treatment
                {
                    // Forced UI rendering - Put it on stack to give back the focus
                    Application.DoEvents();
                    Thread.Sleep(100);
                    // Treat the formTobeRefreshed
                    Form formTobeRefreshed = ActiveFormsStack.Instance.FormsStack.Peek();
                    // Peek, not Pop, so the form stays on the stack. It must implement
                    // ISwitchAppNotifier.
                    formTobeRefreshed.Invoke(new SwitchAppTreatmentDelegate(((ISwitchAppNotifier)formTobeRefreshed).SwitchAppTreatment));
                }
            }
        }

        private static void ImportPbf()
        {
            try
            {
                List<PbfInfo> pbfInfos = null;

                // Importation depuis la clef USB
                string usbKeyPath = AppContext.Instance.UsbKeyFProdPath;
                // A null or absent USB path is handled like a key with no files.
                if (usbKeyPath != null && Directory.Exists(usbKeyPath))
                {
                    pbfInfos = PbfInfo.GetFileInfos(usbKeyPath, true);
                }

                // The warning is raised only when no database exists yet. Otherwise the existing
                // database is kept as is.
                if (pbfInfos == null || pbfInfos.Count == 0)
                {
                    if (!DataCenter.IsDbExists)
                        Warning.Throw("General.sPbfNotFoundMessage", "General.sPbfNotFoundCaption");
                    return;
                }

                List<Dossier> dossiers = pbfInfos.Select(f => f.Dossier).ToList();
                // Keeps only dossiers not already in the database, so nothing is imported when all
                // are present.
                dossiers = DataCenter.GetMissingPbf(dossiers);
                if (dossiers == null || dossiers.Count == 0) return;

                dossiers = SelectPbf(dossiers);
                if (dossiers == null || dossiers.Count == 0) return;

                if (SplashScreen != null && !SplashScreen.IsDisposed)
                    SplashScreen.Refresh();

                // Keeps, in pbfInfos order, the files whose dossier was selected, matched with
                // Dossier's default equality.
                pbfInfos = pbfInfos.Join(dossiers, f => f.Dossier, d => d, (f, d) => f).ToList();

                bool succeeded;
                fSynchroDialogBuilder.ShowDialogImportPbf(pbfInfos, out succeeded);

                if (succeeded)
                    DataCenter.CurrentDossier = dossiers[0];
            }
            finally
            {
                // Also runs when the import throws; the exception still reaches the caller.
                if (SplashScreen != null && !SplashScreen.IsDisposed)
                    SplashScreen.Refresh();
            }
        }

        /// <summary>
        /// Returns null when the user declines. Compatibility is checked here only when there is a
        /// single dossier.
        /// </summary>
        private static List<Dossier> SelectPbf(List<Dossier> dossiers)
        {
            if (dossiers.Count == 1)
            {
                var dossier = dossiers[0];

                if (dossier.Compatibilite != PbfCompatibility.Ok)
                    throw new PbfCompatibilityException(dossier.Compatibilite);

                var res = MsgHelper.ConfirmImportPbf(dossier.Nom);
                if (res != DialogResult.Yes)
                    return null;

                return dossiers;
            }
            else
            {
                object selection = null;
                var res = fDossierDialogBuilder.ShowDialogPbf(dossiers, ref selection);
                if (res != DialogResult.OK)
                    return null;

                // On OK, selection must hold a List<Dossier>, or the cast throws.
                return (List<Dossier>)selection;
            }
        }

        #endregion

        #region Properties

        private static Temporisator _temporisator = new Temporisator();

        /// <summary>
        /// Attente active temporisé afin de laisser à l'utilisateur le temps de lire le message.
        /// </summary>
        internal static bool Temporised
        {
            // True only while the temporisator is running.
            get { return _temporisator.State == Temporisator.TemporisatorState.Started; }
            // True starts it for LongClickDuration ms (600, as set in Main). False stops it only
            // if it is running.
            set { if (value)
                    _temporisator.Start(BigControlBase.LongClickDuration);
                  else
                  {
                      if (Temporised)
                          _temporisator.Stop();
                  }
            }
        }
        #endregion
    }
}
