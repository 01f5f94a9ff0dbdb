/*
 * Abstract string-lookup service with a process-wide instance. The getter creates a
 * DefaultStringResources on first use unless another implementation was assigned, and assigning
 * null makes the next read create a fresh default.
 */
using System.Resources;

namespace Obmevo.Utils
{
    public abstract class StringResources
    {
        private static StringResources _instance;

        public static StringResources Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DefaultStringResources();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        public abstract string Get(string id, params object[] args);

        public abstract void RegisterAssembly(string dllPath, string dllNamespace);
    }
}
