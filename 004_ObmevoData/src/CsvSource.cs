/*
 * Supplies a CSV import engine with the tables of one pbf package. It opens the package through a
 * stream provider, lists which table types to load and hands out one stream per type. It also
 * imports three types itself. NotifyStage is called back as stages pass, and it advances the
 * optional ProgressNotifier once per inserted table. Parsing uses the shared tab-separated
 * settings and formats of PbfInfo, and Dispose releases the package.
 */
using Mivimex.Csv;
using Mivimex.Data;
using Mivimex.Data.Mapping;
using Mivimex.IO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Obmevo.Data {
    public class CsvSource : ICsvSource, IDisposable {
        protected Type[] _types;
        protected PbfInfo _pbfInfo;

        private AppProperties _appProperties;
        private IStreamProvider _streamProvider;
        private ProgressNotifier _notifier;

        /// <summary>
        /// Only packages whose Compatibilite is Ok are accepted. Any other state throws
        /// PbfCompatibilityException carrying that state.
        /// </summary>
        public CsvSource(PbfInfo pbfInfo, ProgressNotifier notifier) {
            if (pbfInfo == null)
                throw new ArgumentNullException("pbfInfo");
            if (pbfInfo.Dossier.Compatibilite != PbfCompatibility.Ok)
                throw new PbfCompatibilityException(pbfInfo.Dossier.Compatibilite);

            _pbfInfo = pbfInfo;
            _notifier = notifier;

            _appProperties = AppProperties.Get(pbfInfo.Dossier.RadicalAppliPC);
            // CreateStreamProvider is virtual and runs here, before any derived constructor body,
            // so an override can rely only on its arguments.
            _streamProvider = CreateStreamProvider(pbfInfo, _appProperties.Name);

            // GetTableTypes yields these types in this order. The 29 entries also set the progress
            // secondary count.
            _types = new Type[] {
                typeof(Dossier),
                typeof(Campagne), 
                typeof(CategorieOperation), 
                typeof(Culture), 
                typeof(DelaiEnfouissement), 
                typeof(FamilleCible), 
                typeof(EspeceEDI), 
                typeof(Exploitation), 
                typeof(ModeEnfouissement),
                typeof(PhraseRisque), 
                typeof(Preference), 
                typeof(ToxiciteInterdite), 
                typeof(TypeFamilleAppro), 
                typeof(TypeProduit), 
                typeof(TypeSurface),
                typeof(Unite), 
                typeof(Znt), 
                typeof(Cible),
                typeof(CultureStadeVegetatif), 
                typeof(CultureVariete), 
                typeof(FamilleAppro),
                typeof(Operation), 
                typeof(Parcelle), 
                typeof(ReglePhraseRisque), 
                typeof(ZntInterdite),
                typeof(Appro),
                typeof(PhraseRisqueAppro),
                typeof(ToxiciteAppro),
                typeof(Usage) 
            };
        }

        /// <summary>
        /// Reads entries from the zipped package at pbfInfo.Path, wrapped in a CsvProvider named
        /// after the application.
        /// </summary>
        protected virtual IStreamProvider CreateStreamProvider(PbfInfo pbfInfo, string appName) {
            return new CsvProvider(new ZipStreamProvider(pbfInfo.Path), appName);
        }

        #region ICsvSource members

        /// <summary>
        /// Returns custom import routines for Dossier, CultureStadeVegetatif and CultureVariete,
        /// and null for every other type.
        /// </summary>
        public virtual CsvSourceDelegate GetDelegate(Type type) {
            if (type == typeof(Dossier))
                return ImportDossier;

            if (type == typeof(CultureStadeVegetatif))
                return ImportStadesVegetatif;

            if (type == typeof(CultureVariete))
                return ImportVarietes;

            return null;
        }

        public Stream GetStream(Type type) {
            if (type == null)
                throw new ArgumentNullException("type");
            // The type's CsvTableMapping supplies the entry name, and a missing mapping or table
            // name throws ArgumentException. The caller owns and must dispose the returned stream.
            CsvTableMapping mapping = CsvTableMapping.GetMapping(type);
            if (mapping == null || mapping.TableName == null)
                throw new ArgumentException("Mapping de la table Csv manquant.", type.Name);
            return _streamProvider.GetStream(mapping.TableName);
        }

        public IEnumerable<Type> GetTableTypes() {
            // Keeps the listed order but drops the types that the application properties exclude
            // from import.
            return _types
                .Where(t => _appProperties.ImportTsvTable(t))
                .ToList();
        }

        /// <summary>
        /// Empty by default: errors are not reported here, and OnErrorAction is Throw.
        /// </summary>
        public virtual void NotifyErrors(List<Exception> exceptions) {

        }

        public virtual void NotifyStage(CsvSourceStage stage, DbManager manager, Type type) {
            Dossier dossier;
            switch (stage) {
                case CsvSourceStage.Initialized:
                    if (_notifier != null)
                        _notifier.SecondaryCount = _types.Length;
                    break;

                case CsvSourceStage.Inserted:
                    // Once the Dossier table is inserted it is read back, and the import fails
                    // here if no Dossier can be found.
                    if (type == typeof(Dossier)) {
                        dossier = manager.GetObject<Dossier>();
                        if (dossier == null)
                            throw new Exception("Dossier introuvable.");
                    }
                    // Runs for every inserted table, before progress advances.
                    Obmevo.Utils.AppContext.Instance.CheckUsbKey();
                    if (_notifier != null)
                        _notifier.NotifyProgressing();
                    break;

                default:
                    break;
            }
        }

        public CultureInfo Formats {
            get { return PbfInfo.CsvFormats; }
        }

        public OnErrorAction OnErrorAction {
            get { return OnErrorAction.Throw; }
        }

        public CsvSettings Settings {
            get { return PbfInfo.CsvSettings; }
        }

        #endregion

        #region IDisposable members

        /// <summary>
        /// A second call does nothing because the provider field is cleared after disposal.
        /// </summary>
        public void Dispose() {
            if (_streamProvider != null) {
                _streamProvider.Dispose();
                _streamProvider = null;
            }
        }

        #endregion

        #region CSV Processing

        /// <summary>
        /// Opens the type's stream, parses every row into TItem and closes the stream before
        /// returning.
        /// </summary>
        protected List<TItem> GetList<TItem>() where TItem : new() {
            using (Stream stream = GetStream(typeof(TItem))) {
                return DataHelper.GetList<TItem>(stream, Settings, Formats);
            }
        }

        protected TItem GetObject<TItem>() where TItem : new() {
            using (Stream stream = GetStream(typeof(TItem))) {
                return DataHelper.GetObject<TItem>(stream, Settings, Formats);
            }
        }

        private void ImportDossier(DbManager manager, Type type) {
            Dossier dossier = GetObject<Dossier>();
            // If the Dossier table holds no row, nothing is inserted here.
            if (dossier == null)
                return;

            dossier.PbfDate = _pbfInfo.Date;
            // Earlier package dates are raised to this floor. A package dated 1 January of year 1
            // is stored as 1 January 1753.
            DateTime minDate = new DateTime(1753, 1, 1);
            if (dossier.PbfDate < minDate)
                dossier.PbfDate = minDate;

            manager.Insert(new Dossier[] { dossier });
        }

        private void ImportStadesVegetatif(DbManager manager, Type type) {
            List<CultureStadeVegetatif> cultures = GetList<CultureStadeVegetatif>();
            if (cultures == null || cultures.Count == 0)
                return;

            // Builds one StadeVegetatif per distinct IDStadeVegetatif, named from the first row of
            // its group. For example, rows (A, 5, "X") and (B, 5, "X") give a single stage with ID
            // 5.
            List<StadeVegetatif> stades = cultures.GroupBy(
                cs => cs.IDStadeVegetatif,
                (key, grp) => new StadeVegetatif {
                    ID = key,
                    Nom = grp.First().Nom
                })
                .Distinct()
                .ToList();
            if (stades == null || stades.Count == 0)
                return;

            // Stage rows are inserted before the culture-stage rows that carry their IDs.
            manager.Insert<StadeVegetatif>(stades);
            manager.Insert<CultureStadeVegetatif>(cultures);
        }

        private void ImportVarietes(DbManager manager, Type type) {
            List<CultureVariete> cultures = GetList<CultureVariete>();
            if (cultures == null || cultures.Count == 0)
                return;

            // Groups varieties the same way: one Variete per IDVariete, named from its group's
            // first row, inserted before the culture-variety rows.
            List<Variete> varietes = cultures.GroupBy(
                cv => cv.IDVariete,
                (key, grp) => new Variete {
                    ID = key,
                    Nom = grp.First().Nom
                })
                .Distinct()
                .ToList();
            if (varietes == null || varietes.Count == 0)
                return;

            manager.Insert<Variete>(varietes);
            manager.Insert<CultureVariete>(cultures);
        }

        #endregion

    }
}
