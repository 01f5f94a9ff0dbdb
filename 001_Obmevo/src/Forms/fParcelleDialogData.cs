/*
 * Gathers what the parcel dialog lists: the cultures and exploitations offered as filters, and the
 * parcels that match a campaign and those filters. Every getter reads AppProperties from the
 * Database taken from the intervention data, so a filter list comes back empty when its support
 * flag is off. The campaign id is captured once at construction, and Campagne resolves it again on
 * each read.
 */
using Obmevo.Data;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obmevo.Forms
{
    internal class fParcelleDialogData
    {
        fInterventionData _interData;
        Database _db;
        string _idCampagneParcelles;

        internal fParcelleDialogData(fInterventionData interData)
        {
            _interData = interData;
            _db = interData.Db;
            // A null campaign id becomes an empty string, so IDCampagneParcelles never returns
            // null.
            _idCampagneParcelles = _interData.GetIDCampagneParcelles() ?? "";
        }

        internal List<Culture> GetCultures()
        {
            var appProps = AppProperties.Get(_db);
            List<Culture> cultures = appProps.SupportParcellesCultureFilter
                ? _db.Cultures.ToList()
                : new List<Culture>();
            // The "no culture" entry has a null ID and is always put first; when the culture
            // filter is off it is the only item in the list.
            if (appProps.SupportParcelleSansCulture)
                cultures.Insert(0, new Culture { ID = null, Nom = Lanlavik.ApplicationResources.Instance.GetString("ParcelleDialog.sNoCulture") });
            return cultures;
        }

        internal List<Exploitation> GetExploitations()
        {
            var appProps = AppProperties.Get(_db);
            List<Exploitation> exploitations = appProps.SupportParcellesExploitationFilter
                ? _db.Exploitations.ToList()
                : new List<Exploitation>();
            return exploitations;
        }

        internal List<Parcelle> GetParcelles(Campagne campagne, List<Exploitation> exploitations, List<Culture> cultures)
        {
            IEnumerable<Parcelle> parcelles = _db.GetParcelles(campagne, exploitations, cultures);

            var appProps = AppProperties.Get(_db);
            // Only Geofolia properties filter by culture type. Each disabled preference adds a
            // lazy Where that drops one type, and ToList below runs all of them in a single pass.
            if (appProps is GeofoliaProperties)
            {
                if (!_db.Preference.CulturePrincipale)
                    parcelles = parcelles.Where(p=> (appProps.GetTypeCulture(p) != TypeCultureEnum.Principale));  
                if (!_db.Preference.CultureSecondaire)
                    parcelles = parcelles.Where(p => (appProps.GetTypeCulture(p) != TypeCultureEnum.Secondaire));  
                if (!_db.Preference.CultureIntermediaire)
                    parcelles = parcelles.Where(p => (appProps.GetTypeCulture(p) != TypeCultureEnum.Intermediaire));
            }
            return parcelles.ToList();
        }

        internal Campagne Campagne
        {
            // If the stored id resolves to no campaign, the current campaign is used instead.
            get { return _db.GetCampagne(_idCampagneParcelles) ?? _db.CampagneCourante; }
        }

        internal Database Db
        {
            get { return _db; }
        }

        internal string IDCampagneParcelles
        {
            get { return _idCampagneParcelles; }
        }
    }

}
