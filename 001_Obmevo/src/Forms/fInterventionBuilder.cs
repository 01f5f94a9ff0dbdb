/*
 * Keeps one lazily created builder for fIntervention forms and exposes it through Instance and,
 * for the base class, through GetInternalInstance.
 */
using Dravator.Framework.Windows.Forms;

namespace Obmevo.Forms
{
	internal class fInterventionBuilder : BuilderTypeWithActiveFormsStack
	{
		#region Constructors

		 private static fInterventionBuilder _instance;
		 internal fInterventionBuilder(System.Type t) :  base (t)
		{	}

		protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
		{
			// Stays null until Instance is first read.
			return _instance;
		}

		public static fInterventionBuilder Instance
		{
			get
			{
				if(_instance == null)
				{

					_instance = new fInterventionBuilder(typeof(fIntervention));

				}
				return _instance;
			}
		}



		#endregion // end Constructors

	}
}
