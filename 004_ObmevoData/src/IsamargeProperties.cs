/*
 * Application profile registered as "MGW" that uses short numeric strings for organic fertiliser
 * and surface type IDs. It uses "0" as the default ID for target, burial delay, burial mode and
 * operation, and also as the undefined operation ID. It keeps the base letter-keyed family-type
 * table. It turns off plots without a culture and the farm filter on plots, and it enables new
 * supplies.
 */
using System;
using System.Collections.Generic;
using Mivimex;
using Obmevo.Utils;

namespace Obmevo.Data
{
    public class IsamargeProperties : AppProperties
    {
        public IsamargeProperties()
        {
            // Four tables are excluded from TSV import, including operation categories.
            _notImportedTsvTables = new List<Type>() { typeof(CategorieOperation), typeof(CultureVariete), typeof(EspeceEDI), typeof(TypeProduit) };

            #region Engrais Organiques

            _idEngraisOrganiques = new List<string>();
            this._idEngraisOrganiques.Add("17");
            this._idEngraisOrganiques.Add("19");

            #endregion

            #region Types de surface

            // "5" maps to SPELiserFumier and "3" maps to SNE. DefaultIDTypeSurface "4" resolves to
            // ST through this table.
            this._typeSurfaceEnums = new Dictionary<string, TypeSurfaceEnum>();
            this._typeSurfaceEnums.Add("4", TypeSurfaceEnum.ST);
            this._typeSurfaceEnums.Add("2", TypeSurfaceEnum.SPEFumier);
            this._typeSurfaceEnums.Add("1", TypeSurfaceEnum.SPELiser);
            this._typeSurfaceEnums.Add("5", TypeSurfaceEnum.SPELiserFumier);
            this._typeSurfaceEnums.Add("3", TypeSurfaceEnum.SNE);

            #endregion
        }

        public override string DefaultIDCible
        {
            get { return "0"; }
        }

        public override string DefaultIDDelaiEnfouis
        {
            get { return "0"; }
        }

        public override string DefaultIDModeEnfouis
        {
            get { return "0"; }
        }

        public override string DefaultIDOperation
        {
            get { return "0"; }
        }

        public override string UndefinedIDOperation
        {
            // Same value as DefaultIDOperation, so the default operation ID and the undefined one
            // compare equal.
            get { return "0"; }
        }

        public override string DefaultIDTypeSurface
        {
            get { return "4"; }
        }

        public override string HotlineNumber
        {
            get { return StringResources.Instance.Get("General.sIsamargeHotlineNumber"); }
        }

        public override string LocalizedName
        {
            get { return StringResources.Instance.Get("General.sIsamargeName"); }
        }

        public override string Name
        {
            get { return "Isamarge"; }
        }

        public override string Radical
        {
            get { return "MGW"; }
        }

        public override bool SupportParcelleSansCulture
        {
            get { return false; }
        }

        public override bool SupportParcellesExploitationFilter
        {
            get { return false; }
        }

        public override bool SupportNouvelAppro
        {
            get { return true; }
        }
    }
}
