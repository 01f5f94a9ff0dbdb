/*
 * Application profile that takes every table, default and switch from its parent profile and
 * changes only its display name, localized name and registry radical "CCL".
 */
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class CartocielProperties : PlaincielProperties
    {
        public CartocielProperties()
        {
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sCartocielName"); }
        }

        public override string Name
        {
            get { return "Cartociel"; }
        }

        public override string Radical
        {
            get { return "CCL"; }
        }
    }
}
