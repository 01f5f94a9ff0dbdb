/*
 * Keeps a single, lazily created builder for fHelp forms. Instance creates and returns it, and
 * GetInternalInstance hands the same shared object back to the base class.
 */
using System;

using Dravator.Framework.Windows.Forms;
using System.Windows.Forms;

namespace Dravator.Forms
{
	//Internal class to manage multiple instances
	internal class fHelpBuilder : BuilderTypeWithActiveFormsStack
	{
		//special instance
		private static fHelpBuilder _instance;

		internal fHelpBuilder(Type t)
			: base(t)
		{
		}

		protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
		{
			return _instance;
		}

		public static BuilderTypeWithActiveFormsStack Instance
		{
			get
			{
				if (_instance == null)
					_instance = new fHelpBuilder(typeof(fHelp));
				return _instance;
			}
		}
	}
}
