using System;
using System.Diagnostics;
using System.IO;
using Mivimex.IO;
using Mivimex.Logging;
using Mivimex.Reflection;

namespace Obmevo.Utils
{
	/// <summary>
	/// Stocke le contexte de l'application.
	/// </summary>
	public class AppContext
	{
		private const string _appRadical = "SPW";
		private const string _appVersion = "4.00.000";

		/// <summary>
		/// Obtient le contexte de l'application.
		/// </summary>
		public static AppContext Instance { get; set; }

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="AppContext" />.
		/// </summary>
		public AppContext()
		{
			// CodeBase is a URI, so LocalPath is needed to get a file-system path. The program
			// folder is the folder of the executing assembly.
			Uri appUri = new Uri(System.Reflection.Assembly.GetExecutingAssembly().GetName().CodeBase);
			FileInfo programFile = new FileInfo(appUri.LocalPath);
			AppProgramPath = programFile.DirectoryName;
			// Takes the first folder below the root and trims digits from both of its ends. For
			// example, "\Disk2\Prog" gives "Disk".
			HardDiskName = AppProgramPath.Split(Path.DirectorySeparatorChar)[1].Trim("0123456789".ToCharArray());
			Trace.Listeners.Clear();
			// The log sits next to the program with a .log extension. For example,
			// "\Disk2\Prog\App.exe" gives "\Disk2\Prog\App.log".
			AppLogFile = Path.ChangeExtension(programFile.FullName, "log");
			Logger.Instance.AddAppender(new FileLogAppender(AppLogFile));
			// A second copy of the log goes to the key root under the same file name, whether or
			// not the key is plugged. UsbKeyRootPath and HardDiskName are virtual, so a derived
			// override runs here before the derived constructor body has run.
			string csvLogFile = Path.Combine(UsbKeyRootPath, Path.GetFileName(AppLogFile));
			Logger.Instance.AddAppender(new FileLogAppender(csvLogFile));
		}

		/// <summary>
		/// Initialise une nouvelle instance de la classe <see cref="AppContext" />.
		/// </summary>
		/// <param name="registerResLocalized">
		/// <c>true</c> pour enregistrer la DLL localisé, sinon <c>false</c>.
		/// </param>
		public AppContext(bool registerResLocalized)
			: this()
		{
			// This must come after this(), which sets AppProgramPath, the folder where the
			// localized DLL is looked up.
			if (registerResLocalized)
				StringResources.Instance.RegisterAssembly(Path.Combine(AppProgramPath, "Obmevo.Res.Localized.dll"), "Obmevo.Res.Localized");
		}

		/// <summary>
		/// Obtient le radical de l'application.
		/// </summary>
		public string AppRadical
		{
			get { return _appRadical; }
		}

		/// <summary>
		/// Obtient la version de l'application.
		/// </summary>
		public string AppVersion
		{
			get { return _appVersion; }
		}

		/// <summary>
		/// Obtient le copyright de l'application.
		/// </summary>
		/// <value>Le copyright de l'application.</value>
		public string AppCopyright
		{
			get { return StringResources.Instance.Get("General.sAppCopyright"); }
		}

		/// <summary>
		/// Obtient la description de l'application.
		/// </summary>
		/// <value>La description de l'application.</value>
		public string AppDescription
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Obtient le nom de l'application.
		/// </summary>
		/// <value>Le nom de l'application.</value>
		public string AppName
		{
			get { return StringResources.Instance.Get("General.sAppName"); }
		}

		/// <summary>
		/// Obtient l'année de l'application.
		/// </summary>
		/// <value>L'année de l'application.</value>
		public string AppYear
		{
			get { return String.Empty; }
		}

		/// <summary>
		/// Obtient le chemin complet du fichier de log de l'application. 
		/// </summary>
		public string AppLogFile { get; private set; }

		/// <summary>
		/// Obtient le chemin absolu du répertoire des données de l'application.
		/// </summary>
		/// <value>Le chemin absolu du répertoire des données de l'application.</value>
		public virtual string AppBasePath
		{
			// "Base" and "Help" sit beside the program folder, under AppRootPath.
			get { return Path.Combine(AppRootPath, "Base"); }
		}

		/// <summary>
		/// Obtient le chemin absolu de l'aide de l'application.
		/// </summary>
		/// <value>Le chemin absolu de l'aide de l'application.</value>
		public string AppHelpFile
		{
			get { return Path.Combine(AppHelpPath, "Isa360.htm"); }
		}

		/// <summary>
		/// Obtient le chemin absolu de l'aide de l'application.
		/// </summary>
		/// <value>Le chemin absolu de l'aide de l'application.</value>
		public string AppHelpPath
		{
			get { return Path.Combine(AppRootPath, "Help"); }
		}

		/// <summary>
		/// Obtient le chemin absolu du répertoire des programmes de l'application.
		/// </summary>
		/// <value>Le chemin absolu du répertoire des programmes de l'application.</value>
		public string AppProgramPath { get; private set; }

		/// <summary>
		/// Obtient le chemin absolu de la racine des répertoires de l'application.
		/// </summary>
		/// <value>Le chemin absolu de la racine des répertoires de l'application.</value>
		public virtual string AppRootPath
		{
			// This is the parent of the program folder. For example, "\Disk2\Prog" gives "\Disk2".
			get { return Path.GetDirectoryName(AppProgramPath); }
		}

		/// <summary>
		/// Obtient le fichier d'aide compressé de l'application.
		/// </summary>
		/// <value>
		/// Le fichier d'aide compressé de l'application.
		/// </value>
		public string AppZippedHelpFile
		{
			get { return Path.Combine(AppZippedHelpPath, "Isa360.zip"); }
		}

		/// <summary>
		/// Obtient le dossier contenant le fichier d'aide compressé de l'application.
		/// </summary>
		/// <value>
		/// Le dossier contenant le fichier d'aide compressé de l'application.
		/// </value>
		public string AppZippedHelpPath
		{
			get { return Path.Combine(AppHelpPath, "Zip"); }
		}

		/// <summary>
		/// Obtient le nom de la Conseill360 utilisée.
		/// </summary>
		public string BoxName
		{
			get { return StringResources.Instance.Get("General.sBoxName"); }
		}

		/// <summary>
		/// Obtient le numéro du disque dur courant.
		/// </summary>
		public virtual string HardDiskName { get; private set; }

		/// <summary>
		/// Obtient le chemin du dossier FPROD sur la clé USB.
		/// </summary>
		public string UsbKeyFProdPath { get { return Path.Combine(UsbKeyGPSyncPath, "FPROD"); } }

		/// <summary>
		/// Obtient le chemin du dossier GPSYNC sur la clé USB.
		/// </summary>
		public string UsbKeyGPSyncPath { get { return Path.Combine(UsbKeyRootPath, "GPSYNC"); } }

		/// <summary>
		/// Obtient le chemin du dossier INTERV sur la clé USB.
		/// </summary>
		public string UsbKeyIntervPath { get { return Path.Combine(UsbKeyGPSyncPath, "INTERV"); } }

		/// <summary>
		/// Obtient le chemin du dossier de sauvegarde de la base de données.
		/// </summary>
		public string UsbKeyBackupDbPath { get { return Path.Combine(UsbKeyGPSyncPath, "BDD"); } }

		/// <summary>
		/// Obtient le chemin du dossier de restauration de la base de données.
		/// </summary>
		public string UsbKeyRestoreDbPath { get { return Path.Combine(UsbKeyGPSyncPath, "Rescue"); } }

		/// <summary>
		/// Obtient le chemin de la racine de la clé USB.
		/// </summary>
		public virtual string UsbKeyRootPath
		{
			// The key root is the trimmed disk name plus "4", placed at the file-system root. For
			// example, "Disk" gives "\Disk4".
			get { return Path.Combine(@"\", HardDiskName + "4"); }
		}

		/// <summary>
		/// Obtient une valeur indiquant si la clé USB est connectée.
		/// </summary>
		public virtual bool UsbKeyPlugged
		{
			get
			{
				try
				{
					// The key counts as plugged only if its root folder exists and carries both
					// ReadOnly and Hidden. A plain folder at that path does not count, and any
					// exception while reading it reports unplugged.
					DirectoryInfo usbKey = new DirectoryInfo(UsbKeyRootPath);
					FileAttributes usbKeyAttributes = FileAttributes.ReadOnly | FileAttributes.Hidden;
					return usbKey.Exists &&
					       (usbKey.Attributes & usbKeyAttributes) == usbKeyAttributes;
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Vérifie la présence de la clé.
		/// </summary>
		public void CheckUsbKey()
		{
			if (!UsbKeyPlugged)
				throw new UsbKeyUnpluggedException();
		}

		/// <summary>
		/// Vérifie que l'arborescence correcte de la clé soit présente.
		/// </summary>
		public void CheckUsbKeyTree()
		{
			try
			{
				CreateUsbKeyTree();
			}
			catch
			{
				// Every failure in CreateUsbKeyTree, an unplugged key included, becomes this user
				// warning, and the original exception is dropped.
				Warning.Throw("General.sUsbKeyMissingMessage", "General.sUsbKeyMissingCaption", BoxName);
			}
		}

		/// <summary>
		/// Création de l'arborescence de la clé.
		/// </summary>
		protected virtual void CreateUsbKeyTree()
		{
			try
			{
				// This is checked first so that no folder is created when the key is absent. The
				// finally block still runs.
				if (!UsbKeyPlugged)
					throw new UsbKeyUnpluggedException();
				// CreateDirectory also creates the GPSYNC parent when it is missing. Folders that
				// already exist are left as they are.
				string[] paths =
				{
					UsbKeyBackupDbPath,
					UsbKeyRestoreDbPath,
					UsbKeyFProdPath,
					UsbKeyIntervPath
				};

				foreach (string path in paths)
				{
					if (!Directory.Exists(path))
						Directory.CreateDirectory(path);
				}
			}
			finally
			{
				// This runs after success and after any failure. A folder at the key root without
				// both ReadOnly and Hidden is not taken as the key. It is deleted with all its
				// content, and the exception thrown here replaces any exception from the try
				// block.
				DirectoryInfo drive = new DirectoryInfo(UsbKeyRootPath);
				FileAttributes usbKeyAttributes = FileAttributes.ReadOnly | FileAttributes.Hidden;
				if(drive.Exists && (drive.Attributes & usbKeyAttributes) != usbKeyAttributes)
				{
					drive.Delete(true);
					throw new UsbKeyUnpluggedException();
				}
			}
		}
	}
}
