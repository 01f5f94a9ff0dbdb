namespace Mivimex.Data
{
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.SqlServerCe;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;

    using Mivimex.Csv;
    using Mivimex.Data.Mapping;


    /// <summary>
    /// Encapsule un flux de données représentées au format CSV avec IDataReader.
    /// </summary>
    public class CsvDataReader : DbDataReader
    {
        /// <summary>
        /// True only when this reader created the underlying CSV reader and therefore owns it.
        /// Close then also closes it.
        /// </summary>
        private bool                              _closable;
        private CsvReader                         _reader;
        private CsvColumns                        _columns;
        private CsvRow                            _row;
        /// <summary>
        /// _ordinals and _mappings are parallel lists indexed by mapped ordinal. _ordinals holds
        /// the CSV column index, or, for a computed column, an index past the last CSV column.
        /// </summary>
        private List<int>                         _ordinals;
        private List<CsvColumnMapping>            _mappings;
        /// <summary>
        /// Maps a property name, not a CSV column name, to its mapped ordinal.
        /// </summary>
        private Dictionary<string, int>           _mappedOrdinals;
        private CultureInfo                       _culture;
        private bool                              _hasRows;

        
        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvDataReader"/>.
        /// </summary>
        /// <param name="stream">Flux des données.</param>
        /// <param name="settings">Paramètres d'initialisation du lecteur.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> est <c>null</c>.</exception>
        public CsvDataReader(Stream stream, CsvSettings settings)
            : this(stream, settings, CultureInfo.InvariantCulture, null)
        {
        }


        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvDataReader"/>.
        /// </summary>
        /// <param name="stream">Flux des données.</param>
        /// <param name="settings">Paramètres d'initialisation du lecteur.</param>
        /// <param name="culture">Culture.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> est <c>null</c>.</exception>
        public CsvDataReader(Stream stream, CsvSettings settings, CultureInfo culture)
            : this(stream, settings, culture, null)
        {
        }


        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvDataReader"/>.
        /// </summary>
        /// <param name="stream">Flux des données.</param>
        /// <param name="settings">Paramètres d'initialisation du lecteur.</param>
        /// <param name="culture">Culture.</param>
        /// <param name="mappings">Mapping des colonnes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="stream"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> est <c>null</c>.</exception>
        public CsvDataReader(Stream stream, CsvSettings settings, CultureInfo culture, IList<CsvColumnMapping> mappings)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // The CsvReader is created here, so it is marked closable and Close releases the
            // stream or file.
            this.Initialize(new CsvReader(settings, stream), culture, mappings, true);
        }


        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvDataReader"/>.
        /// </summary>
        /// <param name="path">Chemin du fichier.</param>
        /// <param name="settings">Paramètres d'initialisation du lecteur.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> est <c>null</c>.</exception>
        public CsvDataReader(string path, CsvSettings settings)
            : this(path, settings, CultureInfo.InvariantCulture, null)
        {
        }


        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvDataReader"/>.
        /// </summary>
        /// <param name="path">Chemin du fichier.</param>
        /// <param name="settings">Paramètres d'initialisation du lecteur.</param>
        /// <param name="culture">Culture.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> est <c>null</c>.</exception>
        public CsvDataReader(string path, CsvSettings settings, CultureInfo culture)
            : this(path, settings, culture, null)
        {
        }


        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="CsvDataReader"/>.
        /// </summary>
        /// <param name="path">Chemin du fichier.</param>
        /// <param name="settings">Paramètres d'initialisation du lecteur.</param>
        /// <param name="culture">Culture.</param>
        /// <param name="mappings">Mapping des colonnes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="path"/> est <c>null</c>.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="settings"/> est <c>null</c>.</exception>
        public CsvDataReader(string path, CsvSettings settings, CultureInfo culture, IList<CsvColumnMapping> mappings)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            this.Initialize(new CsvReader(settings, path), culture, mappings, true);
        }


        /// <summary>
        /// Initilise le lecteur avec un contexte existant.
        /// </summary>
        /// <param name="reader">Lecteur CSV</param>
        /// <param name="culture">Culture</param>
        /// <param name="mappings">Mappages des colonnes.</param>
        /// <param name="closable"><c>true</c> <paramref name="reader"/> peut être détruit; sinon <c>false</c>.</param>
        private void Initialize(CsvReader reader, CultureInfo culture, IList<CsvColumnMapping> mappings, bool closable)
        {
            if (reader == null)
            {
                throw new ArgumentNullException("reader");
            }

            if (culture == null)
            {
                throw new ArgumentNullException("culture");
            }

            _closable = closable;
            _reader   = reader;
            _columns  = _reader.Columns;
            // HasRows reflects the file at construction time, before any Read.
            _hasRows  = !_reader.EndOfRows;
            _culture  = culture;

            // Must run after _columns is assigned, since SetMappings resolves names against the
            // CSV header.
            this.SetMappings(mappings);
        }


        private void CheckMappedOrdinal(int mappedOrdinal)
        {
            // The mapped ordinal must index the mapping list, whose length is FieldCount.
            if (mappedOrdinal < 0 || mappedOrdinal > _ordinals.Count-1)
            {
                throw new ArgumentOutOfRangeException("mappedOrdinal");
            }

            int              ordinal = _ordinals[mappedOrdinal];
            CsvColumnMapping cm      = _mappings[mappedOrdinal];

            // Computed columns have synthetic ordinals at or beyond the CSV column count, so only
            // file columns are checked against it.
            if (!cm.CsvComputed)
            {
                if (ordinal < 0 || ordinal > _columns.Count-1)
                {
                    throw new IndexOutOfRangeException();
                }
            }
        }


        /// <summary>
        /// Obtient la valeur sous forme de chaîne de la colonne spécifiée.
        /// </summary>
        /// <param name="mappedOrdinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>null</c> si la valeur est <c>null</c>.</returns>
        private string GetStringCore(int mappedOrdinal)
        {
            CsvColumnMapping cm = _mappings[mappedOrdinal];

            if (!cm.CsvComputed)
            {
                // File column: the raw text of the current row, which may be null.
                return _row[_ordinals[mappedOrdinal]];
            }

            CsvParser p = cm.CsvParser;

            if (p != null)
            {
                // The computed value is formatted back to text with the reader culture, so the
                // typed getters parse it the same way as file text.
                object v = p.Compute(this, cm.PropertyName);
                return p.Format(v, _culture);
            }

            // A computed column without a parser reads as an empty string here, while GetValue
            // returns DBNull for it.
            return "";
        }


        /// <summary>
        /// Redéfinit un mappage.
        /// </summary>
        /// <param name="mappings">Mappage des colonnes.</param>
        public void SetMappings(IList<CsvColumnMapping> mappings)
        {
            // Every call replaces the whole mapping, so ordinals obtained before the call may
            // point to other columns afterwards.
            _ordinals = new List<int>();
            _mappings = new List<CsvColumnMapping>();
            _mappedOrdinals = new Dictionary<string, int>();

            // With no mapping, each CSV column maps one-to-one, in file order, to a property named
            // after the column. Two columns giving the same name make Dictionary.Add throw
            // ArgumentException.
            if (mappings == null || mappings.Count == 0)
            {
                for (int i = 0; i < _columns.Count; i++)
                {
                    var cm = new CsvColumnMapping(_columns[i]);
                    _ordinals.Add(i);
                    _mappings.Add(cm);
                    _mappedOrdinals.Add(cm.PropertyName, _mappings.Count-1);
                }

                return;
            }

            int computedColumnCount = 0;
            foreach (CsvColumnMapping cm in mappings)
            {
                // Columns are matched by name against the header. A mapping whose column is absent
                // from the file and is not computed is dropped, so FieldCount can be smaller than
                // mappings.Count. Mapped ordinals follow the order of the mapping list, not the
                // file order.
                int csvOrdinal = _columns.IndexOf(cm.ColumnName);

                if (csvOrdinal != -1)
                {
                    // Colonne mappée et connue du fichier CSV
                    _ordinals.Add(csvOrdinal);
                    _mappings.Add(cm);
                    // Two mappings with the same property name make Dictionary.Add throw
                    // ArgumentException.
                    _mappedOrdinals.Add(cm.PropertyName, _mappings.Count-1);
                }
                else if (cm.CsvComputed)
                {
                    // Colonne calculée
                    computedColumnCount++;
                    // Computed columns are numbered after the file columns. For example, with 5
                    // CSV columns the first computed column gets 5 and the second gets 6.
                    csvOrdinal = _columns.Count + computedColumnCount - 1;
                    _ordinals.Add(csvOrdinal);
                    _mappings.Add(cm);
                    _mappedOrdinals.Add(cm.PropertyName, _mappings.Count-1);
                }
            }
        }


        /// <summary>
        /// Ferme le lecteur.
        /// </summary>
        public override void Close()
        {
            if (_reader != null)
            {
                if (_closable)
                {
                    // A reader that is not owned is only detached, never closed. IsClosed becomes
                    // true in both cases.
                    _reader.Close();
                }

                _reader = null;
            }
        }


        /// <summary>
        /// Obtient la profondeur d'imbrication de la ligne courante.
        /// </summary>
        /// <value>Toujours 0.</value>
        public override int Depth
        {
            get { return 0; }
        }


        /// <summary>
        /// Obtient le nombre de colonnes mappées.
        /// </summary>
        /// <value>Le nombre de colonnes dans le lecteur.</value>
        public override int FieldCount
        {
            get { return _mappings.Count; }
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> logique à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns><c>true</c> si la valeur convertie est <c>True</c>; sinon <c>false</c>.</returns>
        public override bool GetBoolean(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            string value = this.GetStringCore(ordinal);

            // A null field reads as false. Other text must be "True" or "False", in any letter
            // case, otherwise bool.Parse throws FormatException.
            return value != null && bool.Parse(value);
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> byte à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>default(byte)</c> si la valeur est <c>null</c>.</returns>
        public override byte GetByte(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            // Convert.ToByte returns 0 for a null string and throws OverflowException outside
            // 0..255.
            return System.Convert.ToByte(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> byte à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <param name="dataOffset">Index pour commencer à lire les caractères de la chaîne.</param>
        /// <param name="buffer">Mémoire tampon où copier les octets comme tableau de caractères.</param>
        /// <param name="bufferOffset">Index des mémoire tampon pour commencer à copier.</param>
        /// <param name="length">Nombre de caractères à lire dans la colonne.</param>
        /// <returns>Le nombre d'octets écrits.</returns>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            this.CheckMappedOrdinal(ordinal);

            string value = this.GetStringCore(ordinal);

            // dataOffset and length count characters of the field, while the return value counts
            // bytes written in the file's current encoding.
            return _reader.CurrentEncoding.GetBytes(value, (int) dataOffset, length, buffer, bufferOffset);
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> character à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée.</returns>
        public override char GetChar(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            // Convert.ToChar needs a string of exactly one character and throws for null or for
            // any other length.
            return System.Convert.ToChar(this.GetStringCore(ordinal));
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> character à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <param name="dataOffset">Index pour commencer à lire les caractères de la chaîne.</param>
        /// <param name="buffer">Mémoire tampon où copier les caractères comme tableau de caractères.</param>
        /// <param name="bufferOffset">Index des mémoire tampon pour commencer à copier.</param>
        /// <param name="length">Nombre de caractères à lire dans la colonne.</param>
        /// <returns>Le nombre de caractères copiés.</returns>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            this.CheckMappedOrdinal(ordinal);

            string value = this.GetStringCore(ordinal);

            // An offset equal to the field length is accepted and copies nothing.
            if ((int) dataOffset > value.Length)
            {
                throw new ArgumentOutOfRangeException("dataOffset");
            }

            if (bufferOffset > buffer.Length)
            {
                throw new ArgumentOutOfRangeException("bufferOffset");
            }

            // The copy is capped by both the remaining characters and the room left in the buffer.
            // For example, with the field "abcdef", dataOffset 2, length 10, a 3-character buffer
            // and bufferOffset 1, min(4, 10) = 4 and then min(2, 4) = 2 characters are copied.
            var dataLength   = Math.Min(value.Length-(int) dataOffset, length);
            dataLength       = Math.Min(buffer.Length-bufferOffset, dataLength);

            if (dataLength != 0)
            {
                value.CopyTo((int) dataOffset, buffer, bufferOffset, dataLength);
            }

            return dataLength;
        }


        /// <summary>
        /// Obtient le nom du type représenté par le type d'une colonne.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>Le nom complet du type de la propriété mappée.</returns>
        public override string GetDataTypeName(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);
            // The type name comes from the mapped property, because the file itself holds only
            // text.
            return _mappings[ordinal].PropertyType.FullName;
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> DateTime à partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <see cref="DateTime.MinValue"/> si la valeur est <c>null</c>.</returns>
        public override DateTime GetDateTime(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToDateTime(this.GetStringCore(ordinal), _culture);
        }

        protected override DbDataReader GetDbDataReader(int ordinal)
        {
            // Nested readers are not supported.
            return null;
        }

        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> decimal à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>0</c> si la valeur est <c>null</c>.</returns>
        public override decimal GetDecimal(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToDecimal(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> double à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>0</c> si la valeur est <c>null</c>.</returns>
        public override double GetDouble(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToDouble(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Retourne un <see cref="IEnumerator"/> utilisé pour itérer les colonnes du lecteur de données.
        /// </summary>
        /// <returns>Un <see cref="IEnumerator"/> utilisé pour itérer les colonnes du lecteur  de données.</returns>
        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }


        /// <summary>
        /// Obtient le type de la valeur de la colonne mappée à l'index spécifié.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>Le type de l'objet à l'index spécifié.</returns>
        public override Type GetFieldType(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);
            return _mappings[ordinal].PropertyType;
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> float à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>0</c> si la valeur est <c>null</c>.</returns>
        public override float GetFloat(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToSingle(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> Guid à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>default(guid)</c> si la valeur est <c>null</c>.</returns>
        public override Guid GetGuid(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            string value = this.GetStringCore(ordinal);
            
            // A null field gives Guid.Empty. Other text goes to the Guid constructor, which throws
            // FormatException when it cannot parse it.
            return (value == null) 
                ? default(Guid)
                : new Guid(value);
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> Int16 à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>default(short)</c> si la valeur est <c>null</c>.</returns>
        public override short GetInt16(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToInt16(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Obtient la valeur dans le type Int32 à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>0</c> si la valeur est <c>null</c>.</returns>
        public override int GetInt32(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToInt32(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Obtient la valeur dans le type Int64 à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée ou <c>0</c> si la valeur est <c>null</c>.</returns>
        public override long GetInt64(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return System.Convert.ToInt64(this.GetStringCore(ordinal), _culture);
        }


        /// <summary>
        /// Obtient le nom de la propriété mappée à la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>Le nom de la propriété.</returns>
        public override string GetName(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);
            return _mappings[ordinal].PropertyName;
        }


        /// <summary>
        /// Retourne l'index de la colonne mappée portant le nom de la propriété spécifiée.
        /// </summary>
        /// <param name="name">Nom de la propriété.</param>
        /// <returns>L'index en base zero de <paramref name="name"/>.</returns>
        /// <exception cref="IndexOutOfRangeException"><paramref name="name"/> n'est pas présent dans le mappage.</exception>
        public override int GetOrdinal(string name)
        {
            // The lookup uses the default dictionary comparer, so it is case-sensitive on the
            // property name.
            if (_mappedOrdinals.ContainsKey(name))
            {
                return _mappedOrdinals[name];
            }

            throw new IndexOutOfRangeException(name);
        }


        /// <summary>
        /// Schéma non disponible pour un fichier CSV.
        /// </summary>
        /// <returns>Toujours <c>null</c>.</returns>
        public override DataTable GetSchemaTable()
        {
            return null;
        }


        /// <summary>
        /// Obtient la valeur dans le type <see cref="CsvColumnMapping"/> string à
        /// partir de la colonne spécifiée.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>La valeur de la colonne spécifiée  ou <c>null</c> si la valeur est <c>null</c>.</returns>
        public override string GetString(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            return this.GetStringCore(ordinal);
        }


        /// <summary>
        /// Obtient la valeur de la colonne spécifiée dans son format natif.
        /// </summary>
        /// <remarks>
        /// Si la colonne est mappée à une propriété spécifiant une
        /// énumération, <b>GetValue</b> renverra la valeur sous-jacente de l'énumération; pour
        /// obtenir la valeur typée utilisez <see cref="CsvColumnMapping.GetValue"/>.
        /// </remarks>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns>Une <see cref="Object"/> contenant la valeur de la colonne spécifiée.</returns>
        /// <seealso cref="CsvColumnMapping.GetValue"/>
        public override object GetValue(int ordinal)
        {
            this.CheckMappedOrdinal(ordinal);

            CsvColumnMapping cm = _mappings[ordinal];

            // Computed values are returned as the parser produced them, without the text round
            // trip used by the typed getters.
            if (cm.CsvComputed)
            {
                object computedValue = null;

                if (cm.CsvParser != null)
                {
                    computedValue = cm.CsvParser.Compute(this, cm.PropertyName);
                }

                // A null result, or a missing parser, is reported as DBNull.
                return computedValue ?? DBNull.Value;
            }

            // valeur non interprétée dans un type .NET
            string s = this.GetStringCore(ordinal);

            // Only a null field is DBNull. Empty text still goes through conversion, and for
            // numeric types that conversion throws FormatException.
            if (s == null)
            {
                return DBNull.Value;
            }

            // objet type .NET correspondant
            Type propertyType = cm.PropertyType;

            // Pas de conversion à faire pour du string
            if (propertyType == typeof(string))
            {
                return s;
            }

            // A custom parser takes priority over the built-in conversion for every type except
            // string, which returns earlier.
            if (cm.CsvParser != null)
            {
                return cm.CsvParser.Parse(s, propertyType, _culture);
            }

            if (propertyType.IsEnum)
            {
                // An enum is converted to its underlying integral type. For example, "2" for an
                // int-backed enum gives the int 2, while a member name such as "Red" makes
                // ChangeType throw.
                propertyType = Enum.GetUnderlyingType(propertyType);
            }
            else if (propertyType.IsGenericType && propertyType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                // Convert.ChangeType cannot target Nullable<T>, so the value is converted to T
                // instead.
                Type t = TypeEx.GetNullableTypeArgument(propertyType);

                if (t != null)
                {
                    propertyType = t;
                }
            }

            return Convert.ChangeType(s, propertyType, _culture);
        }


        /// <summary>
        /// Retourne toutes les colonnes dans leurs format natif.
        /// </summary>
        /// <param name="values">Un tableau de <see cref="Object"/> où copier les valeurs des colonnes dans la ligne courante.</param>
        /// <returns>Un entier indiquant le nombre de <see cref="Object"/> copiées dans <paramref name="values"/>.</returns>
        public override int GetValues(object[] values)
        {
            // At most values.Length columns are copied. Slots beyond FieldCount are left
            // untouched.
            var len = Math.Min(values.Length, _mappings.Count);

            for (int i = 0; i < len; i++)
            {
                values[i] = this.GetValue(i);
            }

            return len;
        }

        /// <summary>
        /// Obtient une valeur indiquant si le fichier CSV contient 1 ou plusieurs lignes de données.
        /// </summary>
        public override bool HasRows
        {
            get { return _hasRows; }
        }


        /// <summary>
        /// Obtient une valeur indiquant si le le lecteur est fermé.
        /// </summary>
        public override bool IsClosed
        {
            get { return _reader == null; }
        }


        /// <summary>
        /// Obtient une valeur indiquant si la valeur de la colonne spécifiée est nulle.
        /// </summary>
        /// <param name="ordinal">Index en base zéro de la colonne mappée.</param>
        /// <returns><c>true</c> si la colonne est nulle; sinon <c>false</c>.</returns>
        public override bool IsDBNull(int ordinal)
        {
            // This runs the full conversion, so a field whose text cannot be converted throws here
            // instead of returning false.
            return this.GetValue(ordinal) == System.DBNull.Value;
        }


        /// <summary>
        /// Indique la recherche du jeu de résultat suivant lors de la recherche par lot des résultats.
        /// </summary>
        /// <returns>Toujours <c>false</c>.</returns>
        public override bool NextResult()
        {
            // A CSV source has a single result set. After this call HasRows reports false.
            _hasRows = false;
            return false;
        }


        /// <summary>
        /// Lit la ligne suivante du fichier CSV.
        /// </summary>
        /// <returns><c>true</c> si une ligne est rechargée.</returns>
        public override bool Read()
        {
            // After Close or at the end of the file, Read returns false and clears HasRows.
            if (_reader == null || _reader.EndOfRows)
            {
                _hasRows = false;
                return false;
            }

            _row = _reader.ReadRow();

            // The counter starts at -1. It becomes 1 after the first successful Read and n after n
            // reads, and stays -1 if no row was ever read.
            if (_rowsAffected == -1)
            {
                _rowsAffected = 1;
            }
            else
            {
                _rowsAffected++;
            }

            return true;
        }


        /// <summary>
        /// Obtient le nombre de lignes lues.
        /// </summary>
        public override int RecordsAffected
        {
            get { return _rowsAffected;}
        }


        /// <summary>
        /// Obtient la valeur d'une colonne dans son format natif.
        /// </summary>
        public override object this[string name]
        {
            // The name is a property name, resolved through GetOrdinal.
            get { return this.GetValue(this.GetOrdinal(name)); }
        }


        /// <summary>
        /// Obtient la valeur dans son format natif de la colonne spécifiée.
        /// </summary>
        public override object this[int ordinal]
        {
            get { return this.GetValue(ordinal); }
        }


        private int _rowsAffected = -1;
    }
}
