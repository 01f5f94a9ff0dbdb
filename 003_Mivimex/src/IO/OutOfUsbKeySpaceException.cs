/*
 * Defines an IOException for a USB key that has run out of space. The constructors that take no
 * message supply a fixed French text saying the USB key is full; the others pass the message and
 * inner exception on to IOException.
 */
using System;
using System.IO;

namespace Mivimex.IO
{
    public class OutOfUsbKeySpaceException : IOException
    {
        #region Constructeurs
        public OutOfUsbKeySpaceException()
            : base("Clé usb pleine.")
        {
        }

        public OutOfUsbKeySpaceException(string message)
            : base(message)
        {
        }

		public OutOfUsbKeySpaceException(Exception innerException)
            : base("Clé usb pleine.", innerException)
        {
            return;
        }

        public OutOfUsbKeySpaceException(string message, Exception innerException)
            : base(message, innerException)
        {
            return;
        }
        
        #endregion
    }
}
