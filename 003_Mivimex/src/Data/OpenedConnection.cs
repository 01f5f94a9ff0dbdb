namespace Mivimex.Data
{
    using System;
    using System.Data;
    using System.Data.Common;


    /// <summary>
    /// Définit la durée de vie d'une connexion ouverte à une base de données.
    /// </summary>
    public class OpenedConnection : IDisposable
    {
        private DbConnection   _connection;
        private ConnectionState _state;


        internal OpenedConnection(DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }

            _connection = connection;
            // The state is captured before opening. Dispose closes the connection only if it was
            // closed at construction, so a connection that was already open is left open for its
            // owner.
            _state      = _connection.State;

            try
            {
                if (_state != ConnectionState.Open)
                {
                    _connection.Open();
                }
            }
            catch
            {
                // If Open throws, the captured state is not Open, so Dispose closes the connection
                // before the exception is rethrown.
                this.Dispose();
                throw;
            }
        }


        /// <summary>
        /// Effectue des tâches définies par l'application, comme la libération, 
        /// la mise à jour ou la réinitialisation de ressources non managées.
        /// </summary>
        public void Dispose()
        {
            if (_connection != null)
            {
                if (_state == ConnectionState.Closed)
                {
                    _connection.Close();
                }

                // Clearing the reference makes a second Dispose a no-op.
                _connection = null;
            }
        }
    }
}
