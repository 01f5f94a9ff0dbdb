using System;
using System.IO;

namespace Mivimex.IO
{
    /// <summary>
    /// Se produit quand la clé usb est débranchée.
    /// </summary>
    public class UsbKeyUnpluggedException : IOException
    {
        /// <summary>
        /// Constructeur.
        /// </summary>
        public UsbKeyUnpluggedException()
            : base("Clé usb débranchée.")
        {
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public UsbKeyUnpluggedException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public UsbKeyUnpluggedException(Exception innerException)
            : base("Clé usb débranchée.", innerException)
        {
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public UsbKeyUnpluggedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
