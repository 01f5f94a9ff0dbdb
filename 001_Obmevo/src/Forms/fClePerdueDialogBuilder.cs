using System;
using Dravator.Framework.Windows.Forms;
using Lanlavik;
using Obmevo.Properties;
using UIspw;
using Obmevo.Data;

namespace Obmevo.Forms
{
    // Builder de la fenêtre de clé perdue.

    class fClePerdueDialogBuilder : BuilderTypeWithActiveFormsStack
    {
        // Variables privées.
        private static fClePerdueDialogBuilder _instance = null;

        // Constructeurs.
        internal fClePerdueDialogBuilder(Type type)
            : base(type)
        { }

        // Retourne une instance du type géré par le builder, de telle sorte que les paramètres d'une instance soient utilisés par les autres.
        protected override BuilderTypeWithActiveFormsStack GetInternalInstance()
        {
            // Returns the shared builder so that all instances use the same settings.
            return _instance;
        }

        // L'instance unique du builder.
        public static fClePerdueDialogBuilder Instance
        {
            get
            {
                // Created on first access and then reused for every fClePerdueDialog.
                if (_instance == null)
                    _instance = new fClePerdueDialogBuilder(typeof(fClePerdueDialog));

                return _instance;
            }
        }
    }
}
