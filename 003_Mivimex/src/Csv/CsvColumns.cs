using System;
using System.Collections.Generic;
using System.Linq;

namespace Mivimex.Csv
{
    /// <summary>
    /// Contient la liste des en-têtes de colonnes.
    /// </summary>
    public class CsvColumns :
        IEnumerable<string>
    {
        /// <summary>
        /// Liste des noms de colonnes csv.
        /// </summary>
        private List<string> _columns;
        /// <summary>
        /// Index par nom pour mapper avec _columns.
        /// </summary>
        private Dictionary<string, int> _indexes;

        /// <summary>
        /// Constructeur.
        /// </summary>
        internal CsvColumns()
        {
            _columns = new List<string>();
            // Names compare case-insensitively, so "Id" and "ID" are the same column.
            _indexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="count">Nombre de colonnes.</param>
        internal CsvColumns(int count)
            : this()
        {
            for (int i = 0; i < count; i++)
            {
                // Names are Champ0 through Champ(count-1). For example, 3 gives Champ0, Champ1,
                // Champ2, and zero or less gives no columns.
                string name = string.Format("Champ{0}", i);
                Add(name);
            }
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="names">Listes des noms.</param>
        internal CsvColumns(IEnumerable<string> names)
            : this()
        {
            AddRange(names);
        }

        /// <summary>
        /// Obtient le nom de la colonne en fonction de l'index.
        /// </summary>
        public string this[int index]
        {
            get { return _columns[index]; }
        }

        /// <summary>
        /// Obtient un énumérateur sur la liste gérée.
        /// </summary>
        public IEnumerator<string> GetEnumerator()
        {
            return _columns.GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return _columns.GetEnumerator();
        }

        /// <summary>
        /// Ajoute un nom à la liste.
        /// </summary>
        internal void Add(string name)
        {
            // Null and empty names are rejected, but names made only of blanks are accepted.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            // A duplicate, ignoring case, throws. Within AddRange, the names added before it stay
            // in the list.
            if (_indexes.ContainsKey(name))
            {
                throw new ArgumentException();
            }
            _columns.Add(name);
            // Names are never removed, so the dictionary count equals the name's position in
            // _columns.
            _indexes.Add(name, _indexes.Count);
        }
        /// <summary>
        /// Ajoute la liste des noms.
        /// </summary>
        internal void AddRange(IEnumerable<string> names)
        {
            if (names == null)
            {
                throw new ArgumentNullException("names");
            }
            foreach (string name in names)
            {
                Add(name);
            }
        }
        /// <summary>
        /// Indique si la liste contient le nom indiqué.
        /// </summary>
        public bool Contains(string name)
        {
            // A null name throws ArgumentNullException from the dictionary.
            return _indexes.ContainsKey(name);
        }
        /// <summary>
        /// Obtient le nombre de noms dans la liste.
        /// </summary>
        public int Count
        {
            get { return _columns.Count; }
        }
        /// <summary>
        /// Obtient l'index d'un nom dans la liste.
        /// </summary>
        public int IndexOf(string name)
        {
            // Returns -1 when the name is absent.
            return _indexes.ContainsKey(name) ? _indexes[name] : -1;
        }
    }
}
