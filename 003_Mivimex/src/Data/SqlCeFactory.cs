using System.Data.Common;
using System.Data.SqlServerCe;

namespace Mivimex.Data
{
    /// <summary>
    /// Usine de commandes sql pour SqlCe.
    /// </summary>
    [DbProviderFactoryName("System.Data.SqlServerCe")]
    public class SqlCeFactory : DbFactory
    {
        #region Creation

        /// <summary>
        /// Crée un constructeur de commandes sql.
        /// </summary>
        protected override DbCommandBuilder CreateCommandBuilderCore(DbDataAdapter adapter)
        {
            // These casts require the SqlCe types this factory creates. Objects from another
            // provider throw InvalidCastException.
            return new SqlCeCommandBuilder((SqlCeDataAdapter)adapter);
        }

        /// <summary>
        /// Crée une commande sql.
        /// </summary>
        protected override System.Data.Common.DbCommand CreateCommandCore(DbConnection connection, string commandText)
        {
            return new SqlCeCommand(commandText, (SqlCeConnection)connection);
        }
        /// <summary>
        /// Crée une connexion sql.
        /// </summary>
        protected override DbConnection CreateConnectionCore(string connectionString)
        {
            return new SqlCeConnection(connectionString);
        }
        /// <summary>
        /// Crée un adaptateur de données sql.
        /// </summary>
        protected override DbDataAdapter CreateDataAdapterCore(DbCommand command)
        {
            return new SqlCeDataAdapter((SqlCeCommand)command);
        }
        /// <summary>
        /// Crée un gestionnaire de transactions.
        /// </summary>
        protected override DbManager CreateManagerCore(string connectionString)
        {
            // The manager gets this factory so it can build its commands through it.
            return new SqlCeManager(this, connectionString);
        }
        /// <summary>
        /// Crée un paramère d'exécution sql.
        /// </summary>
        protected override DbParameter CreateParameterCore(string name, object value)
        {
            // A null value has already been turned into DBNull by CreateParameter.
            return new SqlCeParameter(name, value);
        }

        #endregion

        /// <summary>
        /// Indique si les nom des paramètres doivent être distincts.
        /// </summary>
        protected override bool IsDistinctParameters
        {
            // A name used several times in the text is bound once, so repeated occurrences share
            // one parameter and one value.
            get { return true; }
        }
    }
}
