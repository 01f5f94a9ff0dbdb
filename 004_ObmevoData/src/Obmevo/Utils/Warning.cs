/*
 * An exception type for warnings that carry an optional caption besides the message, with
 * PlotWarning and SupplyWarning subtypes that let a catch block tell plot and supply cases apart.
 * The static Throw helpers turn resource ids into text through StringResources.Instance.Get and
 * then throw, so a call to them never returns normally.
 */
using System;

namespace Obmevo.Utils {

    public class Warning : Exception {
        /// <summary>
        /// Stays null unless a constructor that takes a caption is used.
        /// </summary>
        private string _caption;

        public Warning() {
        }

        public Warning(string message)
            : base(message) {
        }

        public Warning(string message, string caption)
            : base(message) {
            _caption = caption;
        }

        public Warning(string message, Exception innerException)
            : base(message, innerException) {
        }

        public Warning(string message, string caption, Exception innerException)
            : base(message, innerException) {
            _caption = caption;
        }

        public string Caption {
            get {
                return _caption;
            }
        }

        /// <summary>
        /// Only the message is resolved, so the resulting Warning has a null Caption.
        /// </summary>
        public static void Throw(string idMessage) {
            string message = StringResources.Instance.Get(idMessage);
            throw new Warning(message);
        }

        public static void Throw(string idMessage, string idCaption) {
            string caption = StringResources.Instance.Get(idCaption);
            string message = StringResources.Instance.Get(idMessage);
            throw new Warning(message, caption);
        }

        /// <summary>
        /// args are applied to the message text only; the caption is looked up without formatting.
        /// </summary>
        public static void Throw(string idMessage, string idCaption, params object[] args) {
            string caption = StringResources.Instance.Get(idCaption);
            string message = StringResources.Instance.Get(idMessage, args);
            throw new Warning(message, caption);
        }

        /// <summary>
        /// Same lookup as Throw with args, but throws PlotWarning so handlers can catch it
        /// separately. A catch for Warning still receives it.
        /// </summary>
        public static void ThrowPlot(string idMessage, string idCaption, params object[] args) {
            string caption = StringResources.Instance.Get(idCaption);
            string message = StringResources.Instance.Get(idMessage, args);
            throw new PlotWarning(message, caption);
        }

        /// <summary>
        /// Counterpart of ThrowPlot that throws SupplyWarning.
        /// </summary>
        public static void ThrowSupply(string idMessage, string idCaption, params object[] args) {
            string caption = StringResources.Instance.Get(idCaption);
            string message = StringResources.Instance.Get(idMessage, args);
            throw new SupplyWarning(message, caption);
        }
    }

    /// <summary>
    /// Adds no members. Its constructors forward to the matching Warning ones, so Caption behaves
    /// the same.
    /// </summary>
    public class PlotWarning : Warning {
        public PlotWarning() {
        }

        public PlotWarning(string message)
            : base(message) {
        }

        public PlotWarning(string message, string caption)
            : base(message, caption) {
        }

        public PlotWarning(string message, Exception innerException)
            : base(message, innerException) {
        }

        public PlotWarning(string message, string caption, Exception innerException)
            : base(message, caption, innerException) {
        }
    }

    /// <summary>
    /// Mirrors PlotWarning for supply-related warnings.
    /// </summary>
    public class SupplyWarning : Warning {
        public SupplyWarning() {
        }

        public SupplyWarning(string message)
            : base(message) {
        }

        public SupplyWarning(string message, string caption)
            : base(message, caption) {
        }

        public SupplyWarning(string message, Exception innerException)
            : base(message, innerException) {
        }

        public SupplyWarning(string message, string caption, Exception innerException)
            : base(message, caption, innerException) {
        }
    }
}
