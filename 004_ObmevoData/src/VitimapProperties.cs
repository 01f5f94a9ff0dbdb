/*
 * Application profile that reuses every table and switch of its parent, with its own display name,
 * localized name and registry radical "JB".
 */
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class VitimapProperties : AgrimapProperties
    {
        public VitimapProperties()
        {
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sVitimapName"); }
        }

        public override string Name
        {
            get { return "Vitimap"; }
        }

        public override string Radical
        {
            get { return "JB"; }
        }
    }
}
