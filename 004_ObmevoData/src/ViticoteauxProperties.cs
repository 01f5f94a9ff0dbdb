/*
 * Application profile that reuses its parent's code tables, defaults and feature switches and
 * differs only in display name, localized name and the registry radical "VC".
 */
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class ViticoteauxProperties : IsamargeProperties
    {
        public ViticoteauxProperties()
        {
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sViticoteauxName"); }
        }

        public override string Name
        {
            get { return "Viticoteaux"; }
        }

        public override string Radical
        {
            get { return "VC"; }
        }
    }
}
