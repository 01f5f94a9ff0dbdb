/*
 * Carries input into and a result out of a modal dialog built for fCreateIntrantDialog. The args
 * class narrows the family list to at most one preselected family, and the result class starts
 * with no Appro and both flags false. ShowDialogCreateIntrant wraps its inputs in args and hands
 * them, with the caller's ref result, to ShowDialogEx on the shared builder, which is created on
 * first use.
 */
using System;
using System.Collections.Generic;

namespace Obmevo.Forms
{
  internal class fCreateIntrantDialogArgs
  {
    internal fCreateIntrantDialogArgs(List<Data.FamilleAppro> famillesAppro, IList<Data.InterventionAppro> interventionAppros)
    {
      FamilleAppro = null;
      // A family is preselected only when exactly one is given; a null, empty or longer list
      // leaves FamilleAppro null.
      if (famillesAppro != null &&
          famillesAppro.Count == 1)
      {
        FamilleAppro = famillesAppro[0];
      }
      InterventionAppros = interventionAppros;
    }

    internal Data.FamilleAppro FamilleAppro { get; private set; }
    internal IList<Data.InterventionAppro> InterventionAppros { get; private set; }
  }

  internal class fCreateIntrantDialogResult
  {
    public fCreateIntrantDialogResult()
    {
      Appro = null;
      CriticallyClosing = false;
      InterventionApprosChanged = false;
    }

    public Data.Appro Appro { get; set; }
    public bool CriticallyClosing { get; set; }
    public bool InterventionApprosChanged { get; set; }
  }

  internal class fCreateIntrantDialogBuilder : Dravator.Framework.Windows.Forms.BuilderTypeWithActiveFormsStack
  {
    internal fCreateIntrantDialogBuilder(Type t) : base(t) { }
    protected override Dravator.Framework.Windows.Forms.BuilderTypeWithActiveFormsStack GetInternalInstance() { return _instance; }
    private static fCreateIntrantDialogBuilder _instance = null;
    /// <summary>
    /// Created on first access and reused by every later call.
    /// </summary>
    public static fCreateIntrantDialogBuilder Instance { get { if (_instance == null) { _instance = new fCreateIntrantDialogBuilder(typeof(fCreateIntrantDialog)); } return _instance; } }

    internal static System.Windows.Forms.DialogResult ShowDialogCreateIntrant(List<Data.FamilleAppro> famillesAppro, IList<Data.InterventionAppro> interventionAppros, ref Object result)
    {
      fCreateIntrantDialogArgs args = new fCreateIntrantDialogArgs(famillesAppro, interventionAppros);
      return UIspw.BuilderTypeWithActiveFormsStackEx.ShowDialogEx(Instance, args, ref result);
    }
  }
}
