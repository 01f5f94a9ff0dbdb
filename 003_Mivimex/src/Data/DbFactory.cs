using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;

namespace Mivimex.Data
{
    /// <summary>
    /// Factory pour les fournisseurs de données.
    /// </summary>
    public abstract class DbFactory
    {
        #region Factory

        /// <summary>
        /// Types des creaturs: Key.value
        /// </summary>
        private static Dictionary<string, Type> _factoryTypes;
        /// <summary>
        /// Expression pour trouver un nom de paramètre.
        /// </summary>
        private static Regex _parameterNameRegex;

        /// <summary>
        /// Crea une nouvelle instance de DbFactory.
        /// </summary>
        /// <param name="providerName">l'Invariant Name du Provider.</param>
        /// <returns>Retourne une usine de requêtes sql pour le provider demandé.</returns>
        public static DbFactory GetFactory(string providerName)
        {
            if (providerName == null)
            {
                throw new ArgumentNullException("providerName");
            }

            // Surrounding blanks are ignored, so " System.Data.SqlServerCe " finds the same
            // factory.
            providerName = providerName.Trim();

            if (providerName.Length == 0)
            {
                throw new ArgumentException("Nom de provider attendu.", "providerName");
            }

            Type factoryType = GetFactoryType(providerName);

            // The factory class needs a public parameterless constructor. The as cast yields null
            // if the type does not derive from DbFactory.
            return (Activator.CreateInstance(factoryType) as DbFactory);
        }
        /// <summary>
        /// Obtient une usine de requêtes sql pour SqlCe.
        /// </summary>
        public static DbFactory GetSqlCeFactory()
        {
            // This name must match the DbProviderFactoryName attribute on SqlCeFactory.
            return GetFactory("System.Data.SqlServerCe");
        }

        /// <summary>
        /// Obtient le type pour le provider indiqué.
        /// </summary>
        /// <param name="providerName">l'Invariant Name du Provider.</param>
        private static Type GetFactoryType(string providerName)
        {
            if (providerName == null)
            {
                throw new ArgumentNullException("providerName");
            }

            providerName = providerName.Trim();

            if (providerName.Length == 0)
            {
                throw new ArgumentException("Nom de provider attendu.", "providerName");
            }

            // The registry is built once, on the first call, by scanning only this assembly for
            // classes carrying the attribute. Two classes declaring the same name, ignoring case,
            // make Add throw ArgumentException.
            if (_factoryTypes == null)
            {
                _factoryTypes = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);

                foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
                {
                    object[] attributes = type.GetCustomAttributes(typeof(DbProviderFactoryNameAttribute), false);

                    if (attributes.Length > 0)
                    {
                        DbProviderFactoryNameAttribute providerAttribute = attributes[0] as DbProviderFactoryNameAttribute;

                        if (providerAttribute != null)
                        {
                            _factoryTypes.Add(providerAttribute.ProviderName, type);
                        }
                    }
                }
            }
            // An unknown provider name throws KeyNotFoundException.
            return _factoryTypes[providerName];
        }

        #endregion

        #region Command

        /// <summary>
        /// Vérifie que les listes de noms et de valeurs de paramètre respectent les préconditions.
        /// </summary>
        /// <param name="names">Liste des paramètres.</param>
        /// <param name="values">Liste des valeurs de paramètres.</param>
        private void CheckParameters(List<string> names, List<object> values)
        {
            // Names are deduplicated, so a parameter written twice takes one value. For example,
            // "@a ... @b ... @a" needs exactly two values.
            var distinctNames = names != null ? names.Distinct<string>().ToList<string>() : null;

            // These checks apply only when there are names or values. A text without parameters
            // and a null or empty value list pass.
            if ((distinctNames != null && distinctNames.Count != 0)
                || (values != null && values.Count != 0))
            {
                if (distinctNames == null)
                {
                    throw new ArgumentNullException("names");
                }

                if (distinctNames.Count((n) => n == null || n.Trim().Length == 0) != 0)
                {
                    throw new ArgumentNullException("names[]");
                }

                if (values == null)
                {
                    throw new ArgumentNullException("values");
                }

                // Values are paired by position with the distinct names in order of first
                // appearance.
                if (distinctNames.Count != values.Count)
                {
                    throw new ArgumentException("Nombre de paramètres et de valeurs différent.");
                }
            }
        }
        /// <summary>
        /// Crée une nouvelle commande avec une requête sql vide.
        /// </summary>
        /// <param name="connection">Connexion à utiliser à l'exécution.</param>
        public DbCommand CreateCommand(DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            return CreateCommandCore(connection, null);
        }
        /// <summary>
        /// Crée une nouvelle commande avec une requête sql et des paramètres éventuels.
        /// </summary>
        /// <param name="connection">Connexion à utiliser à l'exécution.</param>
        /// <param name="commandText">Texte de la requête sql.</param>
        /// <param name="parameterValues">valeurs des paramètres s'il y a. Les noms seront successivement attribués pour coller avec ceux détectés dans le CommandText.<para>Peut être null.</para></param>
        public DbCommand CreateCommand(DbConnection connection, string commandText, params object[] parameterValues)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            if (commandText == null)
            {
                throw new ArgumentNullException("commandText");
            }

            commandText = commandText.Trim();

            if (commandText.Length == 0)
            {
                throw new ArgumentException("Instruction SQL attendue.", "commandText");
            }

            // Because of params, a single object[] argument becomes the whole value list. To bind
            // an array to one IN parameter, wrap it in another object[] or pass a List.
            var distinctValues = parameterValues != null ? parameterValues.ToList() : null;
            // commandText is passed by ref because collection values rewrite the placeholders. The
            // command must be created only after that rewrite.
            var parameters = CreateCommandParameters(ref commandText, distinctValues);

            DbCommand command = CreateCommandCore(connection, commandText);

            if (parameters != null && parameters.Count != 0)
            {
                parameters.ForEach((p) => command.Parameters.Add(p));
            }
            return command;
        }
        /// <summary>
        /// Crée la liste des paramètres nécessaire à la requête sql pour l'exécution.
        /// </summary>
        /// <param name="commandText">Texte de la requête sql.</param>
        /// <param name="distinctValues">Liste des valeurs des paramètres éventuels.</param>
        private List<DbParameter> CreateCommandParameters(ref string commandText, List<object> distinctValues)
        {
            // Names come back in order of appearance, including repeats.
            var names = GetParameterNames(commandText);
            var distinctNames = names != null ? names.Distinct<string>().ToList<string>() : null;

            CheckParameters(distinctNames, distinctValues);

            if (distinctNames == null || distinctNames.Count == 0)
            {
                return null;
            }

            var parameters = new List<DbParameter>();

            // One parameter per distinct name, with value n going to the n-th distinct name.
            // SqlCeFactory uses this branch.
            if (IsDistinctParameters)
            {
                for (int n = 0; n < distinctNames.Count; n++)
                {
                    string distinctName = distinctNames[n];
                    object distinctValue = distinctValues[n];

                    CreateCommandParameter(distinctName, distinctValue, n, parameters, ref commandText);
                }
            }
            else
            {
                // Otherwise one parameter is built per occurrence. Each occurrence reuses its
                // name's value, and the occurrence position becomes the index in expanded names.
                var indexes = new Dictionary<string, int>();

                for (int n = 0; n < distinctNames.Count; n++)
                {
                    indexes.Add(distinctNames[n], n);
                }

                for (int i = 0; i < names.Count; i++)
                {
                    var name = names[i];
                    var value = distinctValues[indexes[name]];

                    CreateCommandParameter(name, value, i, parameters, ref commandText);
                }
            }
            return parameters.Count != 0 ? parameters : null;
        }
        /// <summary>
        /// Crée un ou plusieurs paramètres s'il y a un tableau ou une collection.
        /// </summary>
        private void CreateCommandParameter(string parameterName, object parameterValue, int parameterIndex, List<DbParameter> parameters, ref string commandText)
        {
            // Strings are enumerable but bind as one value. Any other collection expands to one
            // parameter per item. Example: @ids with { 4, 7 } at index 0 becomes "@ids_0_0,
            // @ids_0_1" and adds two parameters.
            if (parameterValue is System.Collections.IEnumerable && !(parameterValue is string))
            {
                var nameBuilder = new StringBuilder();

                int i = 0;

                foreach (var value in (System.Collections.IEnumerable)parameterValue)
                {
                    string singleName = string.Format("{0}_{1}_{2}", parameterName, parameterIndex, i);

                    parameters.Add(CreateParameter(singleName, value));

                    if (nameBuilder.Length != 0)
                    {
                        nameBuilder.Append(", ");
                    }

                    nameBuilder.Append(singleName);

                    i++;
                }

                // An empty collection adds no parameters, and its name becomes the literal NULL.
                // "IN (@ids)" then reads "IN (NULL)", which matches no row.
                if (nameBuilder.Length == 0)
                {// le paramètre de la clause IN n'a aucune incidence sur le SQL
                    // Replace hits every occurrence of the whole name, but not a longer name that
                    // starts with the same text, such as @ids for @id.
                    commandText = Regex.Replace(commandText, "(?<!@)" + Regex.Escape(parameterName) + "(?![a-zA-Z_0-9])", "NULL");
                }
                else
                {
                    commandText = Regex.Replace(commandText, "(?<!@)" + Regex.Escape(parameterName) + "(?![a-zA-Z_0-9])", nameBuilder.ToString());
                }
            }
            else if (parameterValue is DbParameter)
            {
                parameters.Add((DbParameter)parameterValue);
            }
            else
            {
                parameters.Add(CreateParameter(parameterName, parameterValue));
            }
        }

        #endregion

        #region Connexion

        /// <summary>
        /// Crée une nouvelle connexion avec la chaîne indiquée.
        /// </summary>
        /// <param name="connectionString">Chaîne de connexion</param>
        public DbConnection CreateConnection(string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            connectionString = connectionString.Trim();

            if (connectionString.Length == 0)
            {
                throw new ArgumentException("Chaîne de connexion attendue.", "connectionString");
            }
            return CreateConnectionCore(connectionString);
        }

        #endregion

        #region DataAdapter

        /// <summary>
        /// Crée un nouvel adaptateur de données.
        /// </summary>
        /// <param name="command">Instruction à utiliser dans l'adaptateur.</param>
        public DbDataAdapter CreateDataAdapter(DbCommand command)
        {
            return CreateDataAdapter(command, false);
        }
        /// <summary>
        /// Crée un nouvel adaptateur de données.
        /// </summary>
        /// <param name="command">Instruction à utiliser dans l'adaptateur.</param>
        /// <param name="build">Indique s'il faut écrire les instructions d'insertion, de suppression et de mise à jour dans l'adaptateur de données.</param>
        public DbDataAdapter CreateDataAdapter(DbCommand command, bool build)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            DbDataAdapter adapter = CreateDataAdapterCore(command);

            if (build)
            {
                DbCommandBuilder builder = CreateCommandBuilderCore(adapter);

                // Brackets quote the generated table and column names, so names with spaces or
                // reserved words still work.
                builder.QuotePrefix = @"[";
                builder.QuoteSuffix = @"]";

                // Passing true makes the builder name parameters after the columns.
                adapter.DeleteCommand = builder.GetDeleteCommand(true);
                adapter.InsertCommand = builder.GetInsertCommand(true);
                adapter.UpdateCommand = builder.GetUpdateCommand(true);

                // The transaction of the select command is copied so that Update runs inside the
                // same transaction.
                adapter.UpdateCommand.Transaction = command.Transaction;
                adapter.InsertCommand.Transaction = command.Transaction;
                adapter.DeleteCommand.Transaction = command.Transaction;
            }
            return adapter;
        }

        #endregion

        #region Manager

        /// <summary>
        /// Crée un manager de transactions pour la connexion indiquée.
        /// </summary>
        /// <param name="connectionString">Chaîne de connexion à utiliser.</param>
        public DbManager CreateManager(string connectionString)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            connectionString = connectionString.Trim();

            if (connectionString.Length == 0)
            {
                throw new ArgumentException("Chaîne de connexion attendue.", "connectionString");
            }

            return CreateManagerCore(connectionString);
        }

        #endregion

        #region CreateParameter

        /// <summary>
        /// Crée un paramètre d'instruction.
        /// </summary>
        /// <param name="name">Nom du paramètre dans l'instruction.</param>
        /// <param name="value">Valeur du paramètre.</param>
        private DbParameter CreateParameter(string name, object value)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            name = name.Trim();

            if (name.Length == 0)
            {
                throw new ArgumentException("Nom de paramètre attendu.", "name");
            }

            // A null value becomes DBNull.Value so the provider sends SQL NULL.
            return CreateParameterCore(name, value ?? DBNull.Value);
        }

        #endregion

        #region Parametres

        /// <summary>
        /// Obtient les noms de paramètres de la command sql.
        /// </summary>
        /// <param name="commandText">Commande à lire.</param>
        protected List<string> GetParameterNames(string commandText)
        {
            if (commandText == null)
            {
                throw new ArgumentNullException("commandText");
            }

            commandText = commandText.Trim();

            if (commandText.Length == 0)
            {
                throw new ArgumentException("Commande SQL attendue.", "commandText");
            }

            // The regex is built on first use and shared by all instances.
            if (_parameterNameRegex == null)
            {
                // A name is @ followed by a letter or underscore, then letters, digits or
                // underscores. Matching is purely textual, so an @name inside a string literal or
                // a comment also counts.
                const string expression = @"(?<!@)@[a-zA-Z_]+[a-zA-Z_0-9]*";

                _parameterNameRegex = new Regex(expression, RegexOptions.Compiled);
            }

            var matches = _parameterNameRegex.Matches(commandText);

            if (matches.Count == 0)
            {
                return null;
            }

            var names = new List<string>();

            foreach (Match match in matches)
            {
                var name = match.Value;

                if (name != null)
                {
                    names.Add(name);
                }
            }

            if (names.Count == 0)
            {
                return null;
            }

            return names;
        }

        #endregion

        #region CoreMethods

        protected abstract DbCommand CreateCommandCore(DbConnection connection, string commandText);
        protected abstract DbCommandBuilder CreateCommandBuilderCore(DbDataAdapter adapter);
        protected abstract DbConnection CreateConnectionCore(string connectionString);
        protected abstract DbDataAdapter CreateDataAdapterCore(DbCommand command);
        protected abstract DbManager CreateManagerCore(string connectionString);
        protected abstract DbParameter CreateParameterCore(string name, object value);
        protected abstract bool IsDistinctParameters { get; }

        #endregion
    }
}
