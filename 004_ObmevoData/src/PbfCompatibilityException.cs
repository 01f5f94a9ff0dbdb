/*
 * Exception carrying a PbfCompatibility value, with a message chosen from localized resources
 * according to that value. The message is computed by a static method inside the base constructor
 * call, because it must exist before the instance does. The value stays available through
 * Compatibility.
 */
using System;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;

namespace Obmevo.Data
{
    public class PbfCompatibilityException : Exception
    {
        private PbfCompatibility _compatibility;

        public PbfCompatibilityException(PbfCompatibility compatibility)
            : base(GetMessage(compatibility))
        {
            this._compatibility = compatibility;
        }

        public PbfCompatibility Compatibility
        {
            get { return _compatibility; }
        }

        private static string GetMessage(PbfCompatibility compatibility)
        {
            switch (compatibility)
            {
                case PbfCompatibility.CEOutDated:
                    // The box name from the application context fills the resource's first
                    // placeholder.
                    return StringResources.Instance.Get("General.sPbfOutdatedCEMessage", AppContext.Instance.BoxName);
                case PbfCompatibility.PCOutDated:
                    return StringResources.Instance.Get("General.sPbfOutdatedPCMessage");
                case PbfCompatibility.Incompatible:
                    return StringResources.Instance.Get("General.sPbfIncompatibleMessage");
                default:
                    // Other values give a null message, so the base Exception supplies its default
                    // text.
                    return null;
            }
        }
    }
}
