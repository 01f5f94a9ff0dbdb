/*
 * Defines one application profile with radical "JA": its default IDs, its feature switches and the
 * code tables that the base class's lookup methods read. The constructor fills the inherited
 * tables for organic fertiliser family IDs, surface type codes and the TSV tables to skip. It
 * leaves the family-type table as the base constructor built it, and SupportApproCode relies on
 * that table. Derived profiles reuse all of this and change only their names and radical.
 */
using System;
using System.Collections.Generic;
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class AgrimapProperties : AppProperties
    {
        public AgrimapProperties()
        {
            // CultureVariete and TypeProduit are excluded from TSV import, so ImportTsvTable
            // returns false for exactly these two types.
            _notImportedTsvTables = new List<Type>() { typeof(CultureVariete), typeof(TypeProduit) };

            #region Engrais Organiques

            // Family IDs that EngraisOrganique reports as organic fertiliser. The match is an
            // exact, case-sensitive string comparison through List.IndexOf.
            _idEngraisOrganiques = new List<string>();
            this._idEngraisOrganiques.Add("9A2E58A9A80B4F89ADF0E494AF30C92D");
            this._idEngraisOrganiques.Add("EB2BE46E887644D49A055E2E874A8598");
            this._idEngraisOrganiques.Add("9C25409A5169474FBD974AF0AF974D8E");
            this._idEngraisOrganiques.Add("7B9D8C60DA2D468D925C19CD081D39ED");
            this._idEngraisOrganiques.Add("2CDB3B6469B9473CAB4139A94BFA7E1E");

            #endregion

            #region Types de surface

            // Two code sets map onto the same values. For example, both "A28" and "SF" give
            // SPEFumier, so GetTypeSurface accepts either form. Dictionary.Add throws on a
            // duplicate key, so each code may appear only once.
            this._typeSurfaceEnums = new Dictionary<string, TypeSurfaceEnum>();
            this._typeSurfaceEnums.Add("A17", TypeSurfaceEnum.ST);
            this._typeSurfaceEnums.Add("A28", TypeSurfaceEnum.SPEFumier);
            this._typeSurfaceEnums.Add("A38", TypeSurfaceEnum.SPELiser);
            this._typeSurfaceEnums.Add("A18", TypeSurfaceEnum.SPEFiente);
            this._typeSurfaceEnums.Add("ST", TypeSurfaceEnum.ST);
            this._typeSurfaceEnums.Add("SF", TypeSurfaceEnum.SPEFumier);
            this._typeSurfaceEnums.Add("SL", TypeSurfaceEnum.SPELiser);
            this._typeSurfaceEnums.Add("SFI", TypeSurfaceEnum.SPEFiente);
            this._typeSurfaceEnums.Add("SNE", TypeSurfaceEnum.SNE);

            #endregion
        }

        public override string DefaultIDCible
        {
            // Default target ID returned to callers; the base class returns null here.
            get { return "INDETERMINE"; }
        }

        public override string DefaultIDTypeSurface
        {
            // Matches the "ST" key in the surface table, so the default surface resolves to ST.
            get { return "ST"; }
        }

        public override string HotlineNumber
        {
            get { return StringResources.Instance.Get("General.sAgrimapHotlineNumber"); }
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sAgrimapName"); }
        }

        public override string Name
        {
            get { return "Agrimap"; }
        }

        public override string Radical
        {
            get { return "JA"; }
        }

        public override bool SupportInterventionDuree
        {
            get { return false; }
        }

        /// <summary>
        /// Only phytosanitary and seed families support a product code. The family type comes from
        /// the base table keyed "D", "X", "F", "P" and "S", which this class keeps. A null argument
        /// or an unknown ID resolves to Divers and so yields false.
        /// </summary>
        public override bool SupportApproCode(TypeFamilleAppro typeFamilleAppro)
        {
            TypeFamilleApproEnum typeFamilleApproEnum = this.GetTypeFamilleAppro(typeFamilleAppro);
            return typeFamilleApproEnum == TypeFamilleApproEnum.Phytosanitaire || typeFamilleApproEnum == TypeFamilleApproEnum.Semence;
        }

        public override bool SupportApproEspeceEDI
        {
            get { return true; }
        }

        public override bool SupportApproPMG
        {
            get { return true; }
        }

        public override bool SupportApproSemence
        {
            get { return true; }
        }

        public override bool SupportNouvelAppro
        {
            get { return true; }
        }
    }
}
