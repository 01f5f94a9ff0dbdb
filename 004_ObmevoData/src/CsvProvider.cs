/*
 * Serves named TSV streams from two sources: first from resources embedded in this assembly under
 * a prefix built from the application name, then from the provider passed in. An embedded resource
 * therefore shadows a provider stream of the same name. The instance owns both providers and
 * disposes them. Lookups must not follow Dispose, which clears both fields.
 */
using System;
using System.Reflection;
using System.IO;
using Mivimex.IO;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class CsvProvider : IStreamProvider, IDisposable
    {
        private const string _tsvRoot = "Obmevo.Tsv.{0}";

        private IStreamProvider _assemblyTsvProvider;
        private IStreamProvider _pbfTsvProvider;

        public CsvProvider(IStreamProvider pbfTsvProvider, string appName)
        {
            if (pbfTsvProvider == null)
                throw new ArgumentNullException("pbfTsvProvider");
            _pbfTsvProvider = pbfTsvProvider;

            string assemblyTsvRoot = string.Format(_tsvRoot, appName);
            // Resources are looked up under "Obmevo.Tsv.<appName>" in the assembly that contains
            // this class.
            _assemblyTsvProvider = new AssemblyStreamProvider(assemblyTsvRoot, Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// A second call does nothing, because each field is nulled after disposal.
        /// </summary>
        public virtual void Dispose()
        {
            if (_assemblyTsvProvider != null)
            {
                _assemblyTsvProvider.Dispose();
                _assemblyTsvProvider = null;
            }
            if (_pbfTsvProvider != null)
            {
                _pbfTsvProvider.Dispose();
                _pbfTsvProvider = null;
            }
        }

        public virtual bool ExistsStream(string name)
        {
            if (_assemblyTsvProvider.ExistsStream(name))
                return true;
            else
                return _pbfTsvProvider.ExistsStream(name);
        }

        /// <summary>
        /// Throws ArgumentException with a localized message when neither source has the name,
        /// whereas TryGetStream returns false.
        /// </summary>
        public Stream GetStream(string name)
        {
            Stream stream;
            if (this.TryGetStream(name, out stream))
                return stream;
            else
                throw new ArgumentException(StringResources.Instance.Get("General.sTsvNotFoundMessage", name));
        }

        public virtual bool TryGetStream(string name, out Stream stream)
        {
            stream = null;

            if (_assemblyTsvProvider.TryGetStream(name, out stream))
                return true;
            else
                return _pbfTsvProvider.TryGetStream(name, out stream);
        }
    }
}
