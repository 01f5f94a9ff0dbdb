using System;
using System.IO;

namespace Mivimex.IO
{
    /// <summary>
    /// Se produit quand il y a insufisamment d'espace disque
    /// </summary>
    public class OutOfDiskSpaceException : IOException
    {
        /// <summary>
        /// Constructeur.
        /// </summary>
        public OutOfDiskSpaceException()
            : base("Espace disque insuffisant.")
        {
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public OutOfDiskSpaceException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public OutOfDiskSpaceException(Exception innerException)
            : base("Espace disque insuffisant.", innerException)
        {
        }
        /// <summary>
        /// Constructeur.
        /// </summary>
        public OutOfDiskSpaceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
