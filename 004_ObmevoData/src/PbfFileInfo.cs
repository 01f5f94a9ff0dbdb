/*
 * Describes a pbf package stored as a zip file. The constructor reads the Dossier row from the
 * archive, rejects files without one, and takes the package date from the zip comment.
 */
using ICSharpCode.SharpZipLib.Zip;
using Mivimex.IO;
using System;
using System.IO;

namespace Obmevo.Data {
    public class PbfFileInfo : PbfInfo {

        public PbfFileInfo(string pbfFile) {
            if (pbfFile == null)
                throw new ArgumentNullException("pbfFile");
            if (!File.Exists(pbfFile))
                throw new FileNotFoundException(pbfFile);

            using (IStreamProvider streamProvider = new ZipStreamProvider(pbfFile)) {
                _dossier = GetDossier(streamProvider);
            }
            if (_dossier == null)
                throw new ArgumentException("Fichier pbf invalide.", pbfFile);

            _pbfPath = pbfFile;
            // If the comment cannot be parsed, the error is ignored and the Dossier keeps the date
            // read from its table.
            try {
                ZipCommentHelper.ParsePbf(pbfFile, out _date);
                _dossier.PbfDate = _date;
            }
            catch {
            }
        }

        #region Overriden PbfInfo members

        public override bool Exists {
            // Checks the disk again on every read.
            get { return File.Exists(_pbfPath); }
        }

        #endregion

    }
}
