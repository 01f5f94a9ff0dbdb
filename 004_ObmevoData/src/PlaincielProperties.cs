/*
 * Application profile registered as "PCL" that keeps the base letter-keyed family-type table while
 * hiding some family types. It adds tables for organic fertiliser IDs, supply families and surface
 * types, and derived profiles inherit these tables and switches. It turns off intervention date
 * checks, duration and operation on interventions, plots without a culture and the farm filter. It
 * enables EDI species, seed, product types and new supplies.
 */
using System;
using System.Collections.Generic;
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class PlaincielProperties : AppProperties
    {
        public PlaincielProperties()
        {
            _notImportedTsvTables = new List<Type>() { typeof(CultureVariete) };
            // Family type "X" (Exclu in the base table) is hidden everywhere. "D" is hidden only
            // at creation, and TypeFamilleApproMasqueEnCreation checks this first list before the
            // creation-only one.
            _idTypeFamilleApproMasques = new List<string>()
            {
                "X"
            };
            _idTypeFamilleApproMasquesEnCreation = new List<string>() { "D" };


            #region Engrais Organiques

            // The IDs "4" and "8" are also mapped in the supply family table below, so an organic
            // fertiliser family here resolves to MatieresOrganiques or Boues.
            _idEngraisOrganiques = new List<string>();
            this._idEngraisOrganiques.Add("4");
            this._idEngraisOrganiques.Add("8");

            #endregion

            #region Familles d'appro

            _familleApproEnums = new Dictionary<string, FamilleApproEnum>();
            this._familleApproEnums.Add("4", FamilleApproEnum.MatieresOrganiques);
            this._familleApproEnums.Add("8", FamilleApproEnum.Boues);

            #endregion

            #region Types de surface

            // Only three surface codes are mapped; anything else, such as "3" or "5", resolves to
            // Autre.
            this._typeSurfaceEnums = new Dictionary<string, TypeSurfaceEnum>();
            this._typeSurfaceEnums.Add("4", TypeSurfaceEnum.ST);
            this._typeSurfaceEnums.Add("2", TypeSurfaceEnum.SPEFumier);
            this._typeSurfaceEnums.Add("1", TypeSurfaceEnum.SPELiser);

            #endregion
        }

        public override bool CheckInterventionDate
        {
            get { return false; }
        }

        public override string DefaultIDCible
        {
            get { return "0"; }
        }

        public override string DefaultIDOperation
        {
            get { return "0"; }
        }

        public override string DefaultIDTypeSurface
        {
            get { return "4"; }
        }

        public override string HotlineNumber
        {
            get { return StringResources.Instance.Get("General.sPlaincielHotlineNumber"); }
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sPlaincielName"); }
        }

        public override string Name
        {
            get { return "Plainciel"; }
        }

        public override string Radical
        {
            get { return "PCL"; }
        }

        public override bool SupportInterventionDuree
        {
            get { return false; }
        }

        public override bool SupportInterventionOperation
        {
            get { return false; }
        }

        public override bool SupportParcelleSansCulture
        {
            get { return false; }
        }

        public override bool SupportParcellesExploitationFilter
        {
            get { return false; }
        }

        public override bool SupportApproEspeceEDI
        {
            get { return true; }
        }

        public override bool SupportApproSemence
        {
            get { return true; }
        }

        public override bool SupportApproTypesProduit
        {
            get { return true; }
        }

        public override bool SupportNouvelAppro
        {
            get { return true; }
        }
    }
}
