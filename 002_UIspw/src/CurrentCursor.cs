using System;
using System.Windows.Forms;

namespace UIspw
{
	/// <summary>
	/// Classe abstraite utilisée pour changer le curseur
	/// </summary>
	public abstract class CurrentCursor : IDisposable
	{
		#region Données membres
		// Curseur
		private Cursor _cursor;
		#endregion

		#region Constructeur
		/// <summary>
		/// Constructeur
		/// </summary>
		public CurrentCursor(Cursor cursor)
		{
			// Mémorisation de l'ancien curseur
			_cursor = Cursor.Current;

			// Mise en place du nouveau curseur
			Cursor.Current = cursor;
		}
		#endregion

		#region Méthodes IDisposable
		/// <summary>
		/// Remet en place le curseur d'origine
		/// </summary>
		public void Dispose()
		{
			// Remise en place du curseur d'origine
			Cursor.Current = _cursor;
		}
		#endregion
	}

	/// <summary>
	/// Classe utilisée pour mettre en place le curseur par défaut
	/// </summary>
	public sealed class DefaultCursor : CurrentCursor
	{
		#region Constructeur
		/// <summary>
		/// Constructeur
		/// </summary>
		public DefaultCursor()
			: base(Cursors.Default)
		{
		}
		#endregion
	}

	/// <summary>
	/// Classe utilisée pour mettre en place le sablier
	/// </summary>
	public sealed class WaitCursor : CurrentCursor
	{
		#region Constructeur
		/// <summary>
		/// Constructeur
		/// </summary>
		public WaitCursor()
			: base(Cursors.WaitCursor)
		{
		}
		#endregion
	}
}
