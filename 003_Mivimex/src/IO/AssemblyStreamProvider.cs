using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Mivimex.IO
{
    /// <summary>
    /// Fournisseur de flux provenant d'une assemblie.
    /// </summary>
    public class AssemblyStreamProvider : IStreamProvider
    {
        #region Constantes

        /// <summary>
        /// Formate espace de noms totals.
        /// </summary>
        private const string _format = "{0}.{1}";

        #endregion

        #region Miembros

        /// <summary>
        /// Contenu de base du chemin d'accès aux ressources.
        /// </summary>
        private string _root;
        /// <summary>
        /// Assemblie.
        /// </summary>
        private Assembly _assembly;
        /// <summary>
        /// Coleccion de recursos
        /// </summary>
        private List<string> _names;
        
        #endregion

        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="root">Contenu de base du chemin d'accès aux ressources.</param>
        public AssemblyStreamProvider(string root, Assembly assembly)
        {
            if (root == null)
                throw new ArgumentNullException("root");
            if (assembly == null)
                throw new ArgumentNullException("assembly");
            // The names kept are relative to root, dropping the one separator character after it.
            // For example, root "App.Data" and resource "App.Data.table.csv" keep "table.csv". Any
            // resource whose name merely starts with root is also cut at that length.
            _root = root;
            _assembly = assembly;
            // Table des ressources
            _names = _assembly.GetManifestResourceNames().Where<string>(r => r.StartsWith(_root)).Select<string, string>(r => r.Substring(_root.Length + 1)).ToList<string>();
        }

        public void Dispose()
        {
        }
        /// <summary>
        /// Indica si le nom proporcionado es la flux del proveedor.
        /// </summary>
        public bool ExistsStream(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Matching against the relative names is exact and case-sensitive.
            return _names.Contains(name);
        }
        /// <summary>
        /// Devuevle el flux del proveedor.
        /// </summary>
        /// <param name="name">Nombre de la flux a extraer.</param>
        public Stream GetStream(string name)
        {
            Stream stream;

            if (TryGetStream(name, out stream))
            {
                return stream;
            }
            // The error reports the full resource name, not the relative one.
            name = string.Format(_format, _root, name);

            throw new ArgumentException("Flux introuvable.", name);
        }
        /// <summary>
        /// Intenta extraer el flux, en caso contrario <see cref="stream"/> sera null.
        /// </summary>
        /// <param name="name">Nombre de la flux a extraer.</param>
        /// <param name="stream">Flux a rellenar.</param>
        public bool TryGetStream(string name, out Stream stream)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            stream = null;

            // Only listed names are looked up. The full name is rebuilt with a dot between root
            // and name.
            if (_names.Contains(name))
            {
                name = string.Format(_format, _root, name);
                // GetManifestResourceStream can return null, in which case the method returns
                // false.
                stream = _assembly.GetManifestResourceStream(name);
            }
            return stream != null;
        }
    }
}
