using System;
using System.IO;
using System.Data.SqlServerCe;

namespace Mivimex.Data
{
	/// <summary>
	/// Holds at most one SqlCeManager at a time. Derived classes supply the schema used to build a
	/// new file or to upgrade an opened one.
	/// </summary>
	public abstract class SqlCeDatabase : IDisposable
	{
		/// <summary>
		/// Initialise une nouvelle instance de <see cref="SqlCeDatabase"/>
		/// avec accès en lecture/écriture à la base de données.
		/// </summary>
		public SqlCeDatabase() : this(true) { }

		/// <summary>
		/// Initialise une nouvelle instance de <see cref="SqlCeDatabase"/>
		/// avec accès en lecture/écriture ou en lecture seule à la base de données.
		/// </summary>
		/// <param name="updatable">Valeur indiquant si l'accès est en lecture/écriture ou en lecture seule.</param>
		public SqlCeDatabase(bool updatable)
		{
			_updatable = updatable;
			_manager = null;
		}

		~SqlCeDatabase()
		{
			Dispose(false);
		}

		protected void CheckInstance()
		{
			if (_disposed)
				throw new ObjectDisposedException("SqlCeDatabase");
		}

		/// <summary>
		/// Ferme la connexion courante, le cas échéant.
		/// </summary>
		public void Close()
		{
			Dispose(true);
		}

		/// <summary>
		/// Crée une base de données à l'emplacement donné.
		/// </summary>
		/// <param name="path">Chemin vers la base de données.</param>
		/// <param name="overwrite">Valeur indiquant si l'on écrase un fichier de même nom.</param>
		public void Create(string path, bool overwrite)
		{
			CheckInstance();

			if (_manager != null)
				throw new InvalidOperationException("Une base de données est déjà ouverte.");

			DbSchema schema = GetSchema();

			if (schema == null)
				throw new InvalidOperationException("Le gestionnaire de schéma est introuvable.");

			bool created = false;

			try
			{
				CreateCore(path, overwrite);
				created = true;

				_manager = new SqlCeManager(path);

				schema.BuildSchema(_manager);
			}
			catch
			{
				// Close marks this instance disposed, so after a failed Create it cannot be
				// reused. A file created here is then deleted so that a database without its schema
				// is not left behind.
				Close();

				if (created && File.Exists(path))
					File.Delete(path);

				throw;
			}
		}

		private void CreateCore(string path, bool overwrite)
		{
			if (path == null)
				throw new ArgumentNullException("path");

			path = path.Trim();

			if (path.Length == 0)
				throw new ArgumentException("Chemin de base de données attendu.", "path");

			// A bare file name has an empty directory part, which Directory.Exists reports as
			// missing, so the path must include a directory.
			if (!Directory.Exists(Path.GetDirectoryName(path)))
				throw new DirectoryNotFoundException(Path.GetDirectoryName(path));

			if (File.Exists(path))
			{
				if (!overwrite)
					throw new InvalidOperationException("Un fichier de même nom existe déjà.");

				File.Delete(path);
			}

			var cs = new SqlCeConnectionStringBuilder { DataSource = path }.ConnectionString;

			using (SqlCeEngine engine = new SqlCeEngine(cs))
			{
				engine.CreateDatabase();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (_disposed)
				return;

			_disposed = true;

			// The manager is released only on explicit disposal, because from the finalizer other
			// managed objects may already be finalized.
			if (disposing)
			{
				if (_manager != null)
					_manager.Dispose();

				_manager = null;
			}
		}

		/// <summary>
		/// Ouvre la base de donnée à l'emplacement donné.
		/// </summary>
		/// <param name="path">Chemin vers la base de données.</param>
		public void Open(string path)
		{
			CheckInstance();

			if (_manager != null)
				throw new InvalidOperationException("Une base de données est déjà ouverte.");

			try
			{
				OpenCore(path);
			}
			catch
			{
				// As in Create, a failed open leaves this instance disposed.
				Close();
				throw;
			}
		}

		/// <summary>
		/// Ouvre la base de donnée à l'emplacement donné.
		/// </summary>
		/// <param name="path">Chemin vers la base de données.</param>
		/// <param name="createIfNotFound">Valeur indiquant si l'on crée un nouveau fichier s'il n'est pas trouvé.</param>
		public void Open(string path, bool createIfNotFound)
		{
			CheckInstance();

			if (_manager != null)
				throw new InvalidOperationException("Une base de données est déjà ouverte.");

			try
			{
				OpenCore(path);
			}
			catch (FileNotFoundException)
			{
				// Only FileNotFoundException leads to creation. Create then runs its own checks
				// with overwrite off.
				if (!createIfNotFound)
					throw;

				Create(path, false);
			}
		}

		private void OpenCore(string path)
		{
			_manager = new SqlCeManager(path);

			// A read-only open skips the upgrade, so it accepts whatever schema version the file
			// holds.
			if (_updatable)
			{
				// Si l'accès est en écriture, il faudra mettre à jour le schéma.

				DbSchema schema = GetSchema();

				if (schema == null)
					throw new InvalidOperationException("Le gestionnaire de schéma est introuvable.");

				schema.UpdateSchema(_manager);
			}
		}

		/// <summary>
		/// Null until Open or Create succeeds, and null again after Close.
		/// </summary>
		public DbManager Manager { get { return _manager; } }

		protected abstract DbSchema GetSchema();

		private bool _disposed;
		private bool _updatable;
		private SqlCeManager _manager;
	}
}
