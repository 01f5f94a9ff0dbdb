/*
 * Application profile that inherits every table, default and feature switch of its parent and
 * differs only in display name, localized name and the radical "AP" under which it is registered.
 */
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class AgriplaineProperties : AgrimapProperties
    {
        public AgriplaineProperties()
        {
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sAgriplaineName"); }
        }

        public override string Name
        {
            get { return "Agriplaine"; }
        }

        public override string Radical
        {
            get { return "AP"; }
        }
    }
}
