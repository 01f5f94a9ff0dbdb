/*
 * Resolves "Manager.Key" identifiers to strings from resource files in an assembly loaded by
 * RegisterAssembly, formatting them with optional arguments. The part before the dot picks a
 * ResourceManager that is built lazily from the registered namespace and cached per name; the part
 * after the dot is the resource key. Any failure returns the identifier itself, so callers get it
 * back instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using System.Reflection;

namespace Obmevo.Utils
{
    public class DefaultStringResources : StringResources
    {
        private Assembly _resAssembly;
        private string _resNamespace;
        private Dictionary<string, ResourceManager> _resManagers;

        public DefaultStringResources()
        {
            this._resManagers = new Dictionary<string, ResourceManager>();
        }

        public override string Get(string id, params object[] args)
        {
            try
            {
                if (string.IsNullOrEmpty(id))
                {
                    return id;
                }
                // Exactly one dot is required. "General.sSupply" splits into "General" and
                // "sSupply", while "A.B.C" or "General" come back unchanged.
                string[] elements = id.Split('.');
                if (elements.Length != 2)
                {
                    return id;
                }
                string resManagerId = elements[0];
                ResourceManager resManager = this.GetResManager(resManagerId);
                if (resManager == null)
                {
                    return id;
                }
                string key = elements[1];
                string s = resManager.GetString(key);
                if (s == null)
                {
                    return id;
                }
                // string.Format is applied only when arguments are given, so a resource containing
                // braces is returned as is when none are passed.
                return (args == null || args.Length == 0) ? s : string.Format(s, args);
            }
            catch
            {
                // Any exception, such as a missing resource file or a bad format string, falls
                // back to the identifier.
                return id;
            }
        }

        private ResourceManager GetResManager(string resManagerId)
        {
            if (!this._resManagers.ContainsKey(resManagerId))
            {
                // With namespace "Ns" and id "General", the base name is "Ns.General". A manager
                // cached here keeps the assembly that was current when it was created, and a later
                // RegisterAssembly does not rebuild it.
                string baseName = string.Format("{0}.{1}", this._resNamespace, resManagerId);
                this._resManagers.Add(resManagerId, new ResourceManager(baseName, this._resAssembly));
            }
            ResourceManager resManager = null;
            this._resManagers.TryGetValue(resManagerId, out resManager);
            return resManager;
        }

        /// <summary>
        /// Must be called before Get can resolve anything; Assembly.LoadFrom loads the DLL from the
        /// given path.
        /// </summary>
        public override void RegisterAssembly(string dllPath, string dllNamespace)
        {
            this._resAssembly = Assembly.LoadFrom(dllPath);
            this._resNamespace = dllNamespace;
        }
    }
}
