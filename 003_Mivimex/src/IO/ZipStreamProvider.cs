using System;
using System.IO;

using ICSharpCode.SharpZipLib.Zip;

namespace Mivimex.IO
{
    /// <summary>
    /// Fournit l'accès à des fluxes depuis un fichier ZIP.
    /// </summary>
    public class ZipStreamProvider : IStreamProvider
    {
        #region Miembros

        /// <summary>
        /// Fichier ZIP contenant les tables.
        /// </summary>
        private ZipFile _zipFile;

        #endregion
        
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="filename">Chemin d'accès du fichier ZIP.</param>
        public ZipStreamProvider(string filename)
        {
            if (filename == null)
            {
                throw new ArgumentNullException("filename");
            }
            if (!File.Exists(filename))
            {
                throw new FileNotFoundException(filename);
            }
            // The archive stays open until Dispose.
            _zipFile = new ZipFile(filename);
        }

        public void Dispose()
        {
            if (_zipFile != null)
            {
                // Clearing the field makes a second Dispose do nothing.
                _zipFile.Close();
                _zipFile = null;
            }
        }
        /// <summary>
        /// Indique si le nom proporcionado es la flux del proveedor.
        /// </summary>
        public bool ExistsStream(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Entry names match regardless of case. FindEntry returns -1 when the entry is absent.
            long index = _zipFile.FindEntry(name, true);
            return index != -1;
        }
        /// <summary>
        /// Extrae un flux dans la fuente.
        /// </summary>
        /// <param name="name">Nom du flux désiré.</param>
        public Stream GetStream(string name)
        {
            Stream stream;

            if (TryGetStream(name, out stream))
            {
                return stream;
            }
            throw new ArgumentException("Flux introuvable.", name);
        }
        /// <summary>
        /// Intenta extraer el flux, en caso contrario <see cref="stream"/> sera null.
        /// </summary>
        /// <param name="name">Nombre de la flux a extraer.</param>
        /// <param name="stream">Flux a rellenar.</param>
        public bool TryGetStream(string name, out Stream stream)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            long index = _zipFile.FindEntry(name, true);

            // The stream reads from the open archive, so it must be used before this provider is
            // disposed.
            stream = index != -1 ? _zipFile.GetInputStream(index) : null;

            return stream != null;
        }
    }
}
