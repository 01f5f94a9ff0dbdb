/*
 * Describes a pbf package unpacked into a directory. The constructor reads the Dossier row from
 * the folder's files, rejects folders without one, and uses the folder's creation time as the
 * package date.
 */
using Mivimex.IO;
using System;
using System.IO;

namespace Obmevo.Data {
    public class PbfFolderInfo : PbfInfo {

        public PbfFolderInfo(string pbfFolder) {
            if (pbfFolder == null)
                throw new ArgumentNullException("pbfFolder");
            if (!Directory.Exists(pbfFolder))
                throw new DirectoryNotFoundException(pbfFolder);

            using (IStreamProvider streamProvider = new DirectoryStreamProvider(pbfFolder)) {
                _dossier = GetDossier(streamProvider);
            }
            if (_dossier == null)
                throw new ArgumentException("Répertoire pbf invalide.", pbfFolder);

            _pbfPath = pbfFolder;
            // If reading the creation time fails, the error is ignored, Date stays at its default
            // and PbfDate keeps the value from the table.
            try {
                DirectoryInfo di = new DirectoryInfo(pbfFolder);
                _dossier.PbfDate = _date = di.CreationTime;
            }
            catch {
            }
        }

        #region Overriden PbfInfo members

        public override bool Exists {
            // Checks the disk again on every read.
            get { return Directory.Exists(_pbfPath); }
        }

        #endregion

    }
}
