/*
 * Builds the asynchronous synchronization actions, each shown with a caption. The static factories
 * check their inputs and the available files, then return either an action subclass that does the
 * work in OnExecuting through DataCenter, or a plain SynchroAsyncAction that carries only a "not
 * found" caption. ImportPbfAction imports a list of files, SynchroIntervAction runs
 * DataCenter.SynchronizeToPc for one dossier, and SynchroPbfAction runs
 * DataCenter.SynchronizeFromPc for one file. Each reports progress through an AsyncActionNotifier
 * bound to itself.
 */
using System;
using System.Collections.Generic;

using Mivimex;
using Obmevo.Utils;
using AppContext = Obmevo.Utils.AppContext;

namespace Obmevo.Data {

    public class SynchroAsyncAction : AsyncAction {
    
        public SynchroAsyncAction() {
        }

        public SynchroAsyncAction(string caption) {
            Caption = caption;
        }

        public string Caption { get; set; }

        /// <summary>
        /// Returns a base-class instance that overrides nothing, so its OnExecuting is whatever
        /// AsyncAction provides. Only its caption tells the user what was missing.
        /// </summary>
        private static SynchroAsyncAction CreateEmpty(string captionResId) {
            return new SynchroAsyncAction(StringResources.Instance.Get(captionResId));
        }

        public static SynchroAsyncAction CreateImportPbf(List<PbfInfo> pbfInfos) {
            if (pbfInfos == null) {
                throw new ArgumentNullException("pbfInfos");
            }
            // An empty list becomes the not-found action here because the ImportPbfAction
            // constructor rejects empty lists.
            if (pbfInfos.Count == 0) {
                return CreatePbfNotFound();
            }

            return new ImportPbfAction(pbfInfos);
        }

        public static SynchroAsyncAction CreateIntervNotFound() {
            return CreateEmpty("SynchroDialog.sIntervNotFound");
        }

        public static SynchroAsyncAction CreatePbfNotFound() {
            return CreateEmpty("SynchroDialog.sFProdNotFound");
        }

        public static SynchroAsyncAction CreateSynchroInterv(string radical, string idDossier) {
            if (radical == null) {
                throw new ArgumentNullException("radical");
            }
            if (idDossier == null) {
                throw new ArgumentNullException("idDossier");
            }
            // This check runs only in the factory. The SynchroIntervAction constructor repeats the
            // null checks but not this one.
            bool valid = DataCenter.CanSynchronizeToPc(radical, idDossier);
            if (!valid) {
                return CreateIntervNotFound();
            }

            return new SynchroIntervAction(radical, idDossier);
        }

        public static SynchroAsyncAction CreateSynchroPbf(string radical, string idDossier) {
            if (radical == null) {
                throw new ArgumentNullException("radical");
            }
            if (idDossier == null) {
                throw new ArgumentNullException("idDossier");
            }
            
            PbfInfo pbfIC;
            // The boolean results are ignored; a null out value is what marks a file as absent in
            // the checks below.
            PbfInfo.TryGetFileInfo(AppContext.Instance.UsbKeyFProdPath, radical, idDossier, out pbfIC);
            PbfInfo pbfPC;
            PbfInfo.TryGetFileInfo(DataCenter.BuildDbPath(radical, idDossier), radical, idDossier, out pbfPC);

            if(pbfIC != null) {
                // Synchronizes only when the key's file is strictly newer. Equal dates, or a key
                // file older than the PC one, fall through to the not-found action.
                if (pbfPC == null || pbfIC.Date > pbfPC.Date) {
                    return new SynchroPbfAction(pbfIC);
                }
            }

            return CreatePbfNotFound();
        }
    }

    public class ImportPbfAction : SynchroAsyncAction {
        private List<PbfInfo> _pbfInfos;

        public ImportPbfAction(List<PbfInfo> pbfInfos) {
            if (pbfInfos == null) {
                throw new ArgumentNullException("pbfInfos");
            }
            if (pbfInfos.Count == 0) {
                throw new ArgumentException("La liste ne contient pas d'élément.", "pbfInfos");
            }
            _pbfInfos = pbfInfos;

            this.Caption = Obmevo.Utils.StringResources.Instance.Get("SynchroDialog.sFProdDownload");
        }

        protected override void OnExecuting(AsyncExecutingEventArgs e) {
            // Files are imported in list order. KeepPbfFiles and NotifyCompleted run only after
            // the loop, so an exception from an import skips both.
            ProgressNotifier notifier = new AsyncActionNotifier(this, _pbfInfos.Count);
            foreach (var pbfInfo in _pbfInfos) {
                DataCenter.ImportPbf(pbfInfo, notifier);
            }
            DataCenter.KeepPbfFiles();
            notifier.NotifyCompleted();
        }
    }

    public class SynchroIntervAction : SynchroAsyncAction {
        private string _radical;
        private string _idDossier;

        public SynchroIntervAction(string radical, string idDossier) {
            if (radical == null) {
                throw new ArgumentNullException("radical");
            }
            if (idDossier == null) {
                throw new ArgumentNullException("idDossier");
            }
            _radical = radical;
            _idDossier = idDossier;

            this.Caption = Obmevo.Utils.StringResources.Instance.Get("SynchroDialog.sIntervTransfer");
        }

        protected override void OnExecuting(AsyncExecutingEventArgs e) {
            // Unlike ImportPbfAction, this action makes no NotifyCompleted call.
            ProgressNotifier notifier = new AsyncActionNotifier(this);
            DataCenter.SynchronizeToPc(_radical, _idDossier, notifier);
        }
    }

    public class SynchroPbfAction : SynchroAsyncAction {
        private PbfInfo _pbfInfo;

        public SynchroPbfAction(PbfInfo pbfInfo) {
            if (pbfInfo == null) {
                throw new ArgumentNullException("pbfInfo");
            }
            _pbfInfo = pbfInfo;

            this.Caption = Obmevo.Utils.StringResources.Instance.Get("SynchroDialog.sFProdDownload");
        }

        protected override void OnExecuting(AsyncExecutingEventArgs e) {
            ProgressNotifier notifier = new AsyncActionNotifier(this);
            DataCenter.SynchronizeFromPc(_pbfInfo, notifier);
        }
    }
}
