using System;

namespace Mivimex.Data
{
	/// <summary>
	/// Fournit l'accès au schéma de la base de données.
	/// </summary>
	public abstract class DbSchema
	{
		/// <summary>
		/// Obtient la version du schéma requise par la base de données.
		/// </summary>
		public abstract DbSchemaVersion RequiredVersion { get; }

		/// <summary>
		/// Construit le schéma de la base de données.
		/// </summary>
		/// <param name="manager">Gestionnaire de base de données.</param>
		protected abstract void BuildSchemaCore(DbManager manager);

		/// <summary>
		/// Obtient la version du schéma courante de la base de données.
		/// </summary>
		/// <param name="manager">Gestionnaire de base de données.</param>
		/// <returns>Version du schéma courant, ou <c>null</c> si le schéma n'est pas construit.</returns>
		public abstract DbSchemaVersion GetCurrentVersion(DbManager manager);

		/// <summary>
		/// Construit le schéma de la base de données.
		/// </summary>
		/// <param name="manager">Gestionnaire de base de données.</param>
		public void BuildSchema(DbManager manager)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			DbSchemaVersion requiredVersion, currentVersion;

			// The connection is held open for the version check and the whole build, and is
			// released in the finally block.
			OpenedConnection oc = manager.GetOpenedConnection();

			try
			{
				// Obtient la version de schéma de base requise.
				requiredVersion = this.RequiredVersion;

				if (requiredVersion == null)
					throw new NullReferenceException("Le schéma de base doit avoir une version requise.");

				// Obtient la version de schéma de base actuelle.
				currentVersion = this.GetCurrentVersion(manager);

				// Si la version de schéma de base est déja connue,
				// c'est que le schéma est déjà construit.
				if (currentVersion != null)
					throw new InvalidOperationException("Le schéma de base est déjà construit.");

				// Le schéma de base sera construit dans une transaction.
				manager.BeginTransaction();

				// BuildSchemaCore must leave a version that GetCurrentVersion can read. Opening
				// the file for writing later runs UpdateSchema, which throws
				// MissingSchemaVersionException when the version is null.
				try
				{
					// Construit le schéma de base.
					this.BuildSchemaCore(manager);

					// Valide les modifications.
					manager.CommitTransaction();
				}
				catch
				{
					manager.RollbackTransaction();
					throw;
				}
			}
			finally
			{
				if (oc != null)
					oc.Dispose();
			}
		}

		/// <summary>
		/// Met à jour le schéma de la base de données au version requise.
		/// </summary>
		/// <param name="manager">Gestionnaire de base de données.</param>
		public void UpdateSchema(DbManager manager)
		{
			this.UpdateSchema(manager, this.RequiredVersion);
		}

		/// <summary>
		/// Met à jour le schéma de la base de données au version donnée.
		/// </summary>
		/// <param name="manager">Gestionnaire de base de données.</param>
		/// <param name="requiredVersion">Version requise.</param>
		public void UpdateSchema(DbManager manager, DbSchemaVersion requiredVersion)
		{
			if (manager == null)
				throw new ArgumentNullException("manager");

			if (requiredVersion == null)
				throw new ArgumentNullException("requiredVersion");

			DbSchemaVersion currentVersion;

			OpenedConnection oc = manager.GetOpenedConnection();

			try
			{
				// Version courante du schéma.
				currentVersion = this.GetCurrentVersion(manager);

				// A file with no readable version is rejected rather than built.
				if (currentVersion == null)
					throw new MissingSchemaVersionException();

				// Si les versions sont identiques,
				// la base de données n'a pas besoin d'être mise à jour.
				if (currentVersion.Equals(requiredVersion))
					return;

				// Equal versions return before any transaction is opened. All steps below share
				// one transaction, so a failure at any step also undoes the earlier steps.
				manager.BeginTransaction();

				// A file newer than the required version skips the loop and is rejected by the
				// final check. With the default UpdateSchemaCore, which does nothing, any version
				// difference ends in SchemaVersionException.
				try
				{
					// La version courante doit être inférieure à celle de la version requise
					// pour pouvoir mettre à jour le schéma de la base de données.
					while (currentVersion.CompareTo(requiredVersion) < 0)
					{
						// Met à jour le schéma de la base de données.
						this.UpdateSchemaCore(manager, currentVersion);

						// Sauvegarde la version courante.
						DbSchemaVersion previousVersion = currentVersion;

						// Obtient la nouvelle version courante.
						currentVersion = this.GetCurrentVersion(manager);

						// Each UpdateSchemaCore call must advance the stored version, and a step
						// that leaves it unchanged ends the loop. Example: going from 1 to 3, the
						// step runs with 1, then with 2. If the step from 2 leaves 2,
						// SchemaVersionException is thrown and the change from 1 to 2 is rolled
						// back too.
						if (currentVersion == null)
							throw new MissingSchemaVersionException();

						// Si la nouvelle version n'a pas changée,
						// c'est que l'on ne peut plus mettre à jour la base de données.
						if (currentVersion.Equals(previousVersion))
							break;
					}

					// Si on ne peut pas mettre à jour le schéma de la base de données à la version souhaitée,
					// c'est que l'on a foiré quelque part.

					if (!currentVersion.Equals(requiredVersion))
						throw new SchemaVersionException(requiredVersion, currentVersion);

					// Valide les modifications.
					manager.CommitTransaction();
				}
				catch
				{
					manager.RollbackTransaction();
					throw;
				}
			}
			finally
			{
				if (oc != null)
					oc.Dispose();
			}
		}

		/// <summary>
		/// Met à jour le schéma de la base de données au version suivant.
		/// </summary>
		/// <param name="manager">Gestionnaire de base de données.</param>
		/// <param name="currentVersion">Version courante.</param>
		protected virtual void UpdateSchemaCore(DbManager manager, DbSchemaVersion currentVersion)
		{
		}
	}

	/// <summary>
	/// Représente une erreur sur la version du schéma de la base de données.
	/// </summary>
	public class SchemaVersionException : Exception
	{
		private const string _msg = "Version du schéma de données invalide.\nVersion attendue : {0}\nVersion courante : {1}";

		public SchemaVersionException(DbSchemaVersion needed, DbSchemaVersion current)
			: base (string.Format(_msg, needed, current))
		{

		}
	}

	/// <summary>
	/// Représente une erreur sur l'absence de la version du schéma de la base de données.
	/// </summary>
	public class MissingSchemaVersionException : Exception
	{
		public MissingSchemaVersionException()
			: base ("Version courante du schéma de données manquante.")
		{

		}
	}
}
