using System;
using System.IO;

namespace Mivimex.IO
{
    /// <summary>
    /// Fournisseur de fluxes provenant d'un répertoire.
    /// </summary>
    public class DirectoryStreamProvider : IStreamProvider
    {
        #region Miembros

        /// <summary>
        /// Chemin d'accès.
        /// </summary>
        private string _path;

        #endregion
        
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="path">Path.</param>
        public DirectoryStreamProvider(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }
            // The folder must exist when the provider is built and is not checked again.
            if (!Directory.Exists(path))
            {
                throw new DirectoryNotFoundException(path);
            }
            _path = path;
        }

        public void Dispose()
        {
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
            // Names are relative to the folder. A rooted name makes Path.Combine ignore the
            // folder.
            return File.Exists(Path.Combine(_path, name));
        }
        /// <summary>
        /// Extrae un flux dans la fuente.
        /// </summary>
        /// <param name="name">Nom du flux désiré.</param>
        public Stream GetStream(string name)
        {
            Stream stream;
            Exception innerException = TryGetStreamCore(name, out stream);

            if (innerException != null)
            {
                // The cause of the failure, such as a missing file or denied access, is kept as
                // the inner exception.
                throw new ArgumentException("Flux introuvable.", innerException);
            }
            return stream;
        }
        /// <summary>
        /// Intenta extraer el flux, en caso contrario <see cref="stream"/> sera null.
        /// </summary>
        /// <param name="name">Nombre de la flux a extraer.</param>
        /// <param name="stream">Flux a rellenar.</param>
        public bool TryGetStream(string name, out Stream stream)
        {
            // Any failure to open gives false, whatever its cause. A null name still throws.
            TryGetStreamCore(name, out stream);
            return stream != null;
        }

        /// <summary>
        /// Intenta extraer el flux, en caso contrario <see cref="stream"/> sera null.
        /// </summary>
        /// <param name="name">Nombre de la flux a extraer.</param>
        /// <param name="stream">Flux a rellenar.</param>
        private Exception TryGetStreamCore(string name, out Stream stream)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            try
            {
                string fullname = Path.Combine(_path, name);

                // The file is opened read-only and shared only for reading. The caller owns the
                // stream and must dispose it.
                stream = new FileStream(fullname, FileMode.Open, FileAccess.Read);

                return null;
            }
            catch (Exception ex)
            {
                stream = null;
                return ex;
            }
        }
    }
}
