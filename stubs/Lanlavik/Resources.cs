// Stand-in for the maker's Lanlavik resources and application services: strings by id
// "Manager.key" from the resource assemblies registered with RegisterAssembly (the id itself when
// it is missing), and the single-instance check of the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Lanlavik
{
    public class ApplicationResources
    {
        private static readonly ApplicationResources _instance = new ApplicationResources();
        private readonly List<KeyValuePair<Assembly, string>> _assemblies = new List<KeyValuePair<Assembly, string>>();
        private readonly Dictionary<string, ResourceManager> _managers = new Dictionary<string, ResourceManager>();

        public static ApplicationResources Instance
        {
            get { return _instance; }
        }

        public void RegisterAssembly(string dllPath, string dllNamespace)
        {
            _assemblies.Add(new KeyValuePair<Assembly, string>(Assembly.LoadFrom(dllPath), dllNamespace));
        }

        public string GetString(string id)
        {
            return GetString(id, null);
        }

        public string GetString(string id, params object[] args)
        {
            string text = Find(id);
            if (text == null)
            {
                return id;
            }
            return (args == null || args.Length == 0) ? text : string.Format(text, args);
        }

        private string Find(string id)
        {
            string[] parts = (id ?? "").Split('.');
            if (parts.Length != 2)
            {
                return null;
            }
            foreach (var assembly in _assemblies)
            {
                string baseName = assembly.Value + "." + parts[0];
                ResourceManager manager;
                if (!_managers.TryGetValue(baseName, out manager))
                {
                    manager = new ResourceManager(baseName, assembly.Key);
                    _managers.Add(baseName, manager);
                }
                try
                {
                    string text = manager.GetString(parts[1]);
                    if (text != null)
                    {
                        return text;
                    }
                }
                catch (MissingManifestResourceException)
                {
                }
            }
            return null;
        }
    }

    /// <summary>The framework's own strings, looked up among the same registered assemblies.</summary>
    public class FrameworkResources
    {
        private static readonly FrameworkResources _instance = new FrameworkResources();

        public static FrameworkResources Instance
        {
            get { return _instance; }
        }

        public string GetString(string id)
        {
            return ApplicationResources.Instance.GetString(id);
        }
    }

    public class ApplicationManager
    {
        private static FileStream _lock;
        private static ApplicationManager _instance;

        public static ApplicationManager Instance
        {
            get { return _instance; }
        }

        public bool ManageFolder { get; set; }

        public string AppRadical { get; private set; }

        /// <summary>
        /// True when another instance of this program runs: it holds the lock on the program's lock
        /// file in the temporary folder.
        /// </summary>
        public static bool IsApplicationAlreadyLaunched()
        {
            if (_lock != null)
            {
                return false;
            }
            Assembly program = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            string name = Path.GetFileNameWithoutExtension(program.Location) + "-"
                + (uint)program.Location.ToLowerInvariant().GetHashCode() + ".lock";
            var stream = new FileStream(Path.Combine(Path.GetTempPath(), name), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
            try
            {
                stream.Lock(0, 1);
            }
            catch (IOException)
            {
                stream.Dispose();
                return true;
            }
            _lock = stream;
            return false;
        }

        public static void Initialize(string appRadical)
        {
            _instance = new ApplicationManager { AppRadical = appRadical };
        }
    }
}
