/*
 * Application profile registered as "PV", whose code tables use numeric strings and braced GUID
 * strings as keys. Its constructor replaces the base family-type table, so the base letter keys do
 * not resolve for this profile. It also fills the culture, operation and surface tables, which let
 * the base lookups return specific values. It sets its own wording for supplies, four edition
 * decimals and a 500-character notes limit, and it disallows plots without a culture.
 */
using System;
using System.Collections.Generic;
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class GeofoliaProperties : AppProperties
    {
        public GeofoliaProperties()
        {
            #region Tables tsv non importees

            // Eight tables are excluded from TSV import, and ImportTsvTable returns false for any
            // of these types.
            _notImportedTsvTables = new List<Type>()
            {
                typeof(EspeceEDI),
                typeof(PhraseRisque),
                typeof(PhraseRisqueAppro),
                typeof(ReglePhraseRisque),
                typeof(ToxiciteAppro),
                typeof(ToxiciteInterdite),
                typeof(TypeProduit),
                typeof(ZntInterdite)
            };

            #endregion

            #region Engrais Organiques

            // Organic fertiliser family IDs, compared as strings, so "04" would not match "4".
            _idEngraisOrganiques = new List<string>();
            this._idEngraisOrganiques.Add("4");
            this._idEngraisOrganiques.Add("5");
            this._idEngraisOrganiques.Add("13");

            #endregion

            #region Types de culture

            // Both "4" and "8" map to Intermediaire, so two stored IDs collapse into one culture
            // type. An ID such as "3" falls back to Autre.
            this._typeCultureEnums = new Dictionary<string, TypeCultureEnum>();
            this._typeCultureEnums.Add("1", TypeCultureEnum.Principale);
            this._typeCultureEnums.Add("2", TypeCultureEnum.Secondaire);
            this._typeCultureEnums.Add("4", TypeCultureEnum.Intermediaire);
            this._typeCultureEnums.Add("8", TypeCultureEnum.Intermediaire);

            #endregion

            #region Types de familles d'appro

            // Assigning a new dictionary discards the one the base constructor built. Here "D"
            // resolves to Divers only through the fallback, and no key yields Exclu.
            this._typeFamilleApproEnums = new Dictionary<string, TypeFamilleApproEnum>();
            this._typeFamilleApproEnums.Add("8", TypeFamilleApproEnum.Divers);
            this._typeFamilleApproEnums.Add("4", TypeFamilleApproEnum.Fertilisant);
            this._typeFamilleApproEnums.Add("1", TypeFamilleApproEnum.Phytosanitaire);
            this._typeFamilleApproEnums.Add("2", TypeFamilleApproEnum.Semence);

            #endregion

            #region Types d'operation

            // Only two operation categories are mapped; any other ID, including null, gives Autre.
            this._typeOperationEnums = new Dictionary<string, TypeOperationEnum>();
            this._typeOperationEnums.Add("4", TypeOperationEnum.Fertilisation);
            this._typeOperationEnums.Add("3", TypeOperationEnum.Phytosanitaire);

            #endregion

            #region Types de surface

            // Keys are the braced GUID strings stored for surface types. The lookup is exact and
            // case-sensitive, so a GUID written without braces or in another case gives Autre.
            this._typeSurfaceEnums = new Dictionary<string, TypeSurfaceEnum>();
            this._typeSurfaceEnums.Add("{02f2c238-6fc1-4c63-982f-fa34b65513e5}", TypeSurfaceEnum.ST);
            this._typeSurfaceEnums.Add("{0102d645-4f75-4c63-a1d1-45fc00178432}", TypeSurfaceEnum.SPEFumier);
            this._typeSurfaceEnums.Add("{005f83eb-dc5c-4c3c-b9ce-9951b33ce36f}", TypeSurfaceEnum.SPELiser);
            this._typeSurfaceEnums.Add("{01f1c228-6fb1-4c63-981f-fa34b65513e5}", TypeSurfaceEnum.SPEAutre);
            this._typeSurfaceEnums.Add("{0234d645-4f75-4c64-d1a1-45fc00178432}", TypeSurfaceEnum.SNE);
            this._typeSurfaceEnums.Add("{8edc6272-3713-4a81-9963-3bf85ef69895}", TypeSurfaceEnum.ZNT5);
            this._typeSurfaceEnums.Add("{4c94a0d1-cfb2-47ef-8365-5c49feb93ccc}", TypeSurfaceEnum.ZNT20);
            this._typeSurfaceEnums.Add("{b32cd2a1-6baf-4a30-9475-1a431cb6599e}", TypeSurfaceEnum.ZNT50);
            this._typeSurfaceEnums.Add("{70b852f3-dc0b-4446-8d3f-69ead4095330}", TypeSurfaceEnum.ZNT100);

            #endregion
        }

        public override string ApproText
        {
            get { return StringResources.Instance.Get("General.sGeofoliaSupply"); }
        }

        public override string ApprosText
        {
            get { return StringResources.Instance.Get("General.sGeofoliaSupplies"); }
        }

        public override string DefaultIDTypeSurface
        {
            // Matches the ST key in the surface table, so the default surface resolves to ST.
            get { return "{02f2c238-6fc1-4c63-982f-fa34b65513e5}"; }
        }

        public override int EditionDecimals
        {
            get { return 4; }
        }

        public override string HotlineNumber
        {
            get { return StringResources.Instance.Get("General.sGeofoliaHotlineNumber"); }
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sGeofoliaName"); }
        }

        public override string Name
        {
            get { return "Geofolia"; }
        }

        public override string Radical
        {
            get { return "PV"; }
        }

        public override int InterventionNotesMaxLength
        {
            get { return 500; }
        }

        public override bool SupportParcelleSansCulture
        {
            get { return false; }
        }
    }
}
