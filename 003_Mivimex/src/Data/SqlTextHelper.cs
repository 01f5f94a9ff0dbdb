namespace Mivimex.Data
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Mivimex.Data.Mapping;

    /// <summary>
    /// Fournit des méthodes pour faciliter l'utilisation des commandes SQL.
    /// </summary>
    public static class SqlTextHelper
    {
        #region Methods

        #region Private

        /// <summary>
        /// Only null or blank text is rejected. The trimmed copy is used just for the test, so the
        /// caller's text, padding included, goes into the SQL unchanged.
        /// </summary>
        private static void CheckArgument(String argumentText, String argumentName)
        {
            if (argumentText == null)
            {
                throw new ArgumentNullException(argumentName);
            }

            argumentText = argumentText.Trim();
            if (argumentText.Length == 0)
            {
                throw new ArgumentException("Chaine vide.", argumentName);
            }
        }

        /// <summary>
        /// An empty list is rejected because the builders would otherwise emit empty column lists
        /// or an empty WHERE clause.
        /// </summary>
        private static void CheckColumnMappings(IList<DbColumnMapping> columnMappings)
        {
            if (columnMappings == null)
            {
                throw new ArgumentNullException("columnMappings");
            }

            if (columnMappings.Count == 0)
            {
                throw new ArgumentException("Mapping des colonnes manquant.");
            }
        }

        private static void CheckNullArgument<TArg>(TArg argumentValue, String argumentName)
        {
            if (argumentValue == null)
            {
                throw new ArgumentNullException(argumentName);
            }
        }

        /// <summary>
        /// "*" selects every column of the mapped table.
        /// </summary>
        private static String GetCommandText(Type type, String whereText, String orderText)
        {
            return GetCommandText(type, "*", whereText, orderText);
        }

        /// <summary>
        /// WHERE and ORDER BY are added only when their text is non-empty, and all text is inserted
        /// as given. For example, table Client, where "Id = 1", order "Name" gives "SELECT * FROM
        /// Client WHERE Id = 1 ORDER BY Name".
        /// </summary>
        private static String GetCommandText(Type type, String columnsText, String whereText, String orderText)
        {
            var tableMapping = GetTableMapping(type);

            CheckArgument(columnsText, "columnsText");

            var commandText = String.Format("SELECT {0} FROM {1}", columnsText, tableMapping.TableName);
            if (!String.IsNullOrEmpty(whereText))
            {
                commandText = String.Format("{0} WHERE {1}", commandText, whereText);
            }

            if (!String.IsNullOrEmpty(orderText))
            {
                commandText = String.Format("{0} ORDER BY {1}", commandText, orderText);
            }

            return commandText;
        }

        /// <summary>
        /// A mapping without a table name is treated like no mapping at all. The exception names
        /// the type as its parameter.
        /// </summary>
        private static DbTableMapping GetTableMapping(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            var tableMapping = DbTableMapping.GetMapping(type);
            if (tableMapping == null || tableMapping.TableName == null)
            {
                throw new ArgumentException("Mapping de table manquant.", type.Name);
            }

            return tableMapping;
        }

        #endregion

        #region Public

        /// <summary>
        /// Retourne la commande utilisée pour récupérer le nombre d'éléments de la table.
        /// </summary>
        public static String Count<TItem>()
        {
            // Same SELECT builder, with COUNT(*) as the column list and no filter.
            return GetCommandText(typeof(TItem), "COUNT(*)", null, null);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer le nombre d'éléments de la table filtrés par la condition.
        /// </summary>
        /// <param name="whereText">La condition de filtrage.</param>
        public static String CountWhere<TItem>(String whereText)
        {
            CheckArgument(whereText, "whereText");

            return GetCommandText(typeof(TItem), "COUNT(*)", whereText, null);
        }

        /// <summary>
        /// No WHERE clause, so every row of the table is removed.
        /// </summary>
        internal static String Delete(Type type)
        {
            var tableMapping = GetTableMapping(type);

            return String.Format("DELETE FROM {0}", tableMapping.TableName);
        }

        internal static String Delete(Type type, IList<DbColumnMapping> columnMappings)
        {
            var tableMapping = GetTableMapping(type);
            CheckColumnMappings(columnMappings);

            var whereText = new StringBuilder();

            foreach (DbColumnMapping columnMapping in columnMappings)
            {
                if (whereText.Length != 0)
                {
                    whereText.Append(" AND ");
                }

                whereText.AppendFormat(
                    "({0} = @{0})",
                    columnMapping.ColumnName);
            }

            return String.Format(
                "DELETE FROM {0} WHERE {1}",
                tableMapping.TableName,
                whereText.ToString());
        }

        internal static String Insert(Type type, IList<DbColumnMapping> columnMappings)
        {
            var tableMapping = GetTableMapping(type);
            CheckColumnMappings(columnMappings);

            var columnsText = new StringBuilder();
            var valuesText = new StringBuilder();

            foreach (DbColumnMapping columnMapping in columnMappings)
            {
                if (columnsText.Length != 0)
                {
                    columnsText.Append(", ");
                }
                columnsText.AppendFormat("{0}", columnMapping.ColumnName);

                if (valuesText.Length != 0)
                {
                    valuesText.Append(", ");
                }
                valuesText.AppendFormat("@{0}", columnMapping.ColumnName);
            }

            return String.Format(
                "INSERT INTO {0} ({1}) VALUES ({2})",
                tableMapping.TableName,
                columnsText.ToString(),
                valuesText.ToString());
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table.
        /// </summary>
        public static String Select<TItem>()
        {
            return Select(typeof(TItem));
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table correspondant au type spécifié.
        /// </summary>
        /// <param name="type">Le type de l'élément correspondant à la table.</param>
        public static String Select(Type type)
        {
            CheckNullArgument<Type>(type, "type");

            // Null where and order texts make this a plain "SELECT * FROM table".
            return GetCommandText(type, null, null);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table triés par la clause spécifiée.
        /// </summary>
        /// <param name="orderText">La clause de tri.</param>
        public static String SelectOrderBy<TItem>(String orderText)
        {
            return SelectOrderBy(typeof(TItem), orderText);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table correspondant au type spécifié.
        /// </summary>
        /// <param name="type">Le type de l'élément correspondant à la table.</param>
        /// <param name="orderText">La clause de tri.</param>
        public static String SelectOrderBy(Type type, String orderText)
        {
            CheckNullArgument<Type>(type, "type");
            CheckArgument(orderText, "orderText");

            return GetCommandText(type, null, orderText);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table filtrés par la condition spécifiée.
        /// </summary>
        /// <param name="whereText">La condition de filtrage.</param>
        public static String SelectWhere<TItem>(String whereText)
        {
            return SelectWhere(typeof(TItem), whereText);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table correspondant au type spécifié.
        /// </summary>
        /// <param name="type">Le type de l'élément correspondant à la table.</param>
        /// <param name="whereText">La condition de filtrage.</param>
        public static String SelectWhere(Type type, String whereText)
        {
            CheckNullArgument<Type>(type, "type");
            CheckArgument(whereText, "whereText");

            return GetCommandText(type, whereText, null);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table filtrés par la condition et triés par la clause spécifiées.
        /// </summary>
        /// <param name="whereText">La condition de filtrage.</param>
        /// <param name="orderText">La clause de tri.</param>
        public static String SelectWhereOrderBy<TItem>(String whereText, String orderText)
        {
            return SelectWhereOrderBy(typeof(TItem), whereText, orderText);
        }

        /// <summary>
        /// Retourne la commande utilisée pour récupérer les éléments de la table correspondant au type spécifié.
        /// </summary>
        /// <param name="type">Le type de l'élément correspondant à la table.</param>
        /// <param name="whereText">La condition de filtrage.</param>
        /// <param name="orderText">La clause de tri.</param>
        public static String SelectWhereOrderBy(Type type, String whereText, String orderText)
        {
            CheckNullArgument<Type>(type, "type");
            CheckArgument(whereText, "whereText");
            CheckArgument(orderText, "orderText");

            return GetCommandText(type, whereText, orderText);
        }

        internal static String Update(Type type, IList<DbColumnMapping> columnMappings)
        {
            var tableMapping = GetTableMapping(type);
            CheckColumnMappings(columnMappings);

            var setText = new StringBuilder();
            var whereText = new StringBuilder();

            foreach (DbColumnMapping columnMapping in columnMappings)
            {
                if (columnMapping.ColumnPrimaryKey)
                {
                    if (whereText.Length != 0)
                    {
                        whereText.Append(" AND ");
                    }

                    whereText.AppendFormat(
                        "({0} = @{0})",
                        columnMapping.ColumnName);
                }
                else
                {
                    if (setText.Length != 0)
                    {
                        setText.Append(", ");
                    }

                    setText.AppendFormat(
                        "{0} = @{0}",
                        columnMapping.ColumnName);
                }
            }

            return String.Format(
                "UPDATE {0} SET {1} WHERE {2}",
                tableMapping.TableName,
                setText.ToString(),
                whereText.ToString());
        }

        #endregion

        #endregion
    }
}
