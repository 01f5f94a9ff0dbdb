/*
 * Base for per-application profiles and the static registry that finds them by radical. The static
 * constructor scans the executing assembly for every subclass, builds one instance of each through
 * its public parameterless constructor and registers it under its Radical, so Get, TryGet and
 * Exists work without setup. Each profile's constructor fills the protected tables, and the Get…
 * methods translate a stored ID into a shared enum through them. They fall back to a neutral value
 * when a table is absent or the key is unknown. Virtual properties give defaults that profiles
 * override to switch features or supply default IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivimex;
using System.Reflection;
using Obmevo.Utils;
using System.Xml.Serialization;

namespace Obmevo.Data
{
    public abstract class AppProperties
    {
        /// <summary>
        /// Holds the one instance per radical that Get returns, so every caller shares these
        /// instances.
        /// </summary>
        private static Dictionary<string, AppProperties> _appsProperties;

        /// <summary>
        /// Tables filled by subclass constructors. Any table left null makes its lookup return the
        /// fallback value instead of throwing.
        /// </summary>
        protected List<Type> _notImportedTsvTables;
        protected List<string> _idEngraisOrganiques;
        protected List<string> _idTypeFamilleApproMasques;
        protected List<string> _idTypeFamilleApproMasquesEnCreation;
        protected Dictionary<string, FamilleApproEnum> _familleApproEnums;
        protected Dictionary<string, TypeCultureEnum> _typeCultureEnums;
        protected Dictionary<string, TypeFamilleApproEnum> _typeFamilleApproEnums;
        protected Dictionary<string, TypeOperationEnum> _typeOperationEnums;
        protected Dictionary<string, TypeSurfaceEnum> _typeSurfaceEnums;
        protected Dictionary<string, TypeUniteEnum> _typeUniteEnums;

        public abstract string HotlineNumber { get; }

        public abstract string LocalizedName { get; }

        public abstract string Name { get; }

        public abstract string Radical { get; }

        #region Constructeurs

        /// <summary>
        /// Runs once, before the first static member or instance is used, and fills the registry
        /// from the executing assembly.
        /// </summary>
        static AppProperties()
        {
            Initialize();
        }

        /// <summary>
        /// Gives every profile a family-type table keyed by letters. A subclass that assigns its
        /// own table replaces this one entirely, so the letter keys stop resolving for that
        /// profile.
        /// </summary>
        protected AppProperties()
        {
            _typeFamilleApproEnums = new Dictionary<string, TypeFamilleApproEnum>();
            _typeFamilleApproEnums.Add("D", TypeFamilleApproEnum.Divers);
            _typeFamilleApproEnums.Add("X", TypeFamilleApproEnum.Exclu);
            _typeFamilleApproEnums.Add("F", TypeFamilleApproEnum.Fertilisant);
            _typeFamilleApproEnums.Add("P", TypeFamilleApproEnum.Phytosanitaire);
            _typeFamilleApproEnums.Add("S", TypeFamilleApproEnum.Semence);
        }

        #endregion

        #region Methodes

        /// <summary>
        /// True only when the ID is in the profile's organic fertiliser list. A null list, a null
        /// ID or an unknown ID gives false.
        /// </summary>
        public bool EngraisOrganique(string idFamilleAppro)
        {
            return (_idEngraisOrganiques != null && _idEngraisOrganiques.IndexOf(idFamilleAppro) != -1);
        }

        public FamilleApproEnum GetFamilleAppro(FamilleAppro familleAppro)
        {
            return (familleAppro != null) ? this.GetFamilleAppro(familleAppro.ID) : FamilleApproEnum.Autre;
        }

        /// <summary>
        /// Dictionary lookup that returns Autre when the table is null or the ID is null or
        /// unknown; the entity overload also maps a null entity to Autre. For example, with a table
        /// holding "4"→MatieresOrganiques, "4" gives MatieresOrganiques and "5" gives Autre. The
        /// other Get… pairs below follow the same pattern.
        /// </summary>
        public FamilleApproEnum GetFamilleAppro(string idFamilleAppro)
        {
            FamilleApproEnum familleApproEnum;
            if (_familleApproEnums != null && idFamilleAppro != null && _familleApproEnums.TryGetValue(idFamilleAppro, out familleApproEnum))
            {
                return familleApproEnum;
            }
            return FamilleApproEnum.Autre;
        }

        public TypeCultureEnum GetTypeCulture(Parcelle parcelle)
        {
            return (parcelle != null) ? this.GetTypeCulture(parcelle.IDTypeCulture) : TypeCultureEnum.Autre;
        }

        public TypeCultureEnum GetTypeCulture(string idTypeCulture)
        {
            TypeCultureEnum typeCultureEnum;
            if (_typeCultureEnums != null && idTypeCulture != null && _typeCultureEnums.TryGetValue(idTypeCulture, out typeCultureEnum))
            {
                return typeCultureEnum;
            }
            return TypeCultureEnum.Autre;
        }

        public TypeFamilleApproEnum GetTypeFamilleAppro(TypeFamilleAppro typeFamilleAppro)
        {
            return (typeFamilleAppro != null) ? this.GetTypeFamilleAppro(typeFamilleAppro.ID) : TypeFamilleApproEnum.Divers;
        }

        /// <summary>
        /// Falls back to Divers rather than Autre, so an unmapped family type counts as
        /// miscellaneous. SupportApproCode overrides depend on this fallback.
        /// </summary>
        public TypeFamilleApproEnum GetTypeFamilleAppro(string idTypeFamilleAppro)
        {
            TypeFamilleApproEnum typeFamilleApproEnum;
            if (_typeFamilleApproEnums != null && idTypeFamilleAppro != null && _typeFamilleApproEnums.TryGetValue(idTypeFamilleAppro, out typeFamilleApproEnum))
            {
                return typeFamilleApproEnum;
            }
            return TypeFamilleApproEnum.Divers;
        }

        public TypeOperationEnum GetTypeOperation(Operation operation)
        {
            return (operation != null) ? this.GetTypeOperation(operation.IDCategorie) : TypeOperationEnum.Autre;
        }

        public TypeOperationEnum GetTypeOperation(string idCategorieOperation)
        {
            TypeOperationEnum typeOperationEnum;
            if (_typeOperationEnums != null && idCategorieOperation != null && _typeOperationEnums.TryGetValue(idCategorieOperation, out typeOperationEnum))
            {
                return typeOperationEnum;
            }
            return TypeOperationEnum.Autre;
        }

        public TypeSurfaceEnum GetTypeSurface(TypeSurface typeSurface)
        {
            return (typeSurface != null) ? this.GetTypeSurface(typeSurface.ID) : TypeSurfaceEnum.Autre;
        }

        public TypeSurfaceEnum GetTypeSurface(string idTypeSurface)
        {
            TypeSurfaceEnum typeSurfaceEnum;
            if (_typeSurfaceEnums != null && idTypeSurface != null && _typeSurfaceEnums.TryGetValue(idTypeSurface, out typeSurfaceEnum))
            {
                return typeSurfaceEnum;
            }
            return TypeSurfaceEnum.Autre;
        }

        public TypeUniteEnum GetTypeUnite(Unite unite)
        {
            return (unite != null) ? this.GetTypeUnite(unite.ID) : TypeUniteEnum.Autre;
        }

        public TypeUniteEnum GetTypeUnite(string idUnite)
        {
            TypeUniteEnum typeUniteEnum;
            if (_typeUniteEnums != null && idUnite != null && _typeUniteEnums.TryGetValue(idUnite, out typeUniteEnum))
            {
                return typeUniteEnum;
            }
            return TypeUniteEnum.Autre;
        }

        /// <summary>
        /// True unless the type is in the profile's exclusion list, so a profile with no list
        /// imports every table. A null type is rejected with ArgumentNullException.
        /// </summary>
        public bool ImportTsvTable(Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }
            return !(_notImportedTsvTables != null && this._notImportedTsvTables.Contains(type));
        }

        public bool TypeFamilleApproMasque(TypeFamilleAppro typeFamilleAppro)
        {
            return (typeFamilleAppro != null && this.TypeFamilleApproMasque(typeFamilleAppro.ID));
        }

        /// <summary>
        /// Membership test on the hidden family-type list; a null list or a null ID gives false.
        /// </summary>
        public bool TypeFamilleApproMasque(string idTypeFamilleAppro)
        {
            return (_idTypeFamilleApproMasques != null && idTypeFamilleAppro != null && _idTypeFamilleApproMasques.IndexOf(idTypeFamilleAppro) != -1);
        }

        /// <summary>
        /// Hiding at creation covers everything hidden normally: the hidden list is checked first,
        /// then the creation-only list. For example, with hidden {"X"} and creation-only {"D"},
        /// both "X" and "D" return true here, but only "X" returns true from
        /// TypeFamilleApproMasque.
        /// </summary>
        public bool TypeFamilleApproMasqueEnCreation(string idTypeFamilleAppro)
        {
            if (this.TypeFamilleApproMasque(idTypeFamilleAppro))
            {
                return true;
            }
            return (_idTypeFamilleApproMasquesEnCreation != null && idTypeFamilleAppro != null && _idTypeFamilleApproMasquesEnCreation.IndexOf(idTypeFamilleAppro) != -1);
        }

        #endregion

        #region Proprietes

        public virtual string ApproText
        {
            get { return StringResources.Instance.Get("General.sSupply"); }
        }

        public virtual string ApprosText
        {
            get { return StringResources.Instance.Get("General.sSupplies"); }
        }

        public virtual bool CheckInterventionDate
        {
            get { return true; }
        }

        /// <summary>
        /// Default IDs are null unless a profile overrides them, so callers get null where no
        /// default applies.
        /// </summary>
        public virtual string DefaultIDCible
        {
            get { return null; }
        }

        public virtual string DefaultIDDelaiEnfouis
        {
            get { return null; }
        }

        public virtual string DefaultIDModeEnfouis
        {
            get { return null; }
        }

        public virtual string DefaultIDOperation
        {
            get { return null; }
        }

        public virtual string UndefinedIDOperation
        {
            get { return null; }
        }

        public virtual string DefaultIDTypeSurface
        {
            get { return null; }
        }

        public virtual int EditionDecimals
        {
            get { return 15; }
        }

        public virtual int InterventionNotesMaxLength
        {
            get { return 600; }
        }

        public virtual bool SupportInterventionDuree
        {
            get { return true; }
        }

        public virtual bool SupportInterventionOperation
        {
            get { return true; }
        }

        public virtual bool SupportParcelleSansCulture
        {
            get { return true; }
        }

        public virtual bool SupportParcellesCultureFilter
        {
            get { return true; }
        }

        public virtual bool SupportParcellesExploitationFilter
        {
            get { return true; }
        }

        /// <summary>
        /// By default every family type supports a product code; a profile can narrow this per
        /// family type.
        /// </summary>
        public virtual bool SupportApproCode(TypeFamilleAppro typeFamilleAppro)
        {
            return true;
        }

        public virtual bool SupportApproCulture
        {
            get { return false; }
        }

        public virtual bool SupportApproEspeceEDI
        {
            get { return false; }
        }

        public virtual bool SupportApproPMG
        {
            get { return false; }
        }

        public virtual bool SupportApproSemence
        {
            get { return false; }
        }

        public virtual bool SupportApproTypesProduit
        {
            get { return false; }
        }

        public virtual bool SupportNouvelAppro
        {
            get { return false; }
        }

        #endregion
        
        #region Membres de classe

        public static bool Exists(string radical)
        {
            AppProperties appProperties;
            // Exists is TryGet with the result discarded.
            return TryGet(radical, out appProperties);
        }

        public static AppProperties Get(Database db)
        {
            // Uses the radical stored in the database's dossier and throws like Get(string) when
            // that radical is not registered.
            return Get(db.Dossier.RadicalAppliPC);
        }

        public static AppProperties Get(string radical)
        {
            AppProperties appProperties;
            if (!TryGet(radical, out appProperties))
            {
                // Unlike TryGet, an unknown radical raises ArgumentException instead of returning
                // a flag.
                throw new ArgumentException("Radical application inconnu.", radical);
            }
            return appProperties;
        }

        public static AppProperties[] GetAppsProperties()
        {
            return AppProperties.GetAppsProperties(Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Instantiates every type in the assembly that derives from AppProperties, directly or
        /// through another profile. A type without a public parameterless constructor makes the
        /// whole call fail with MissingMethodException, so each profile has to keep one.
        /// </summary>
        public static AppProperties[] GetAppsProperties(Assembly assembly)
        {
            if (assembly == null)
            {
                throw new ArgumentNullException("assembly");
            }
            Type baseType = typeof(AppProperties);
            List<Type> types = assembly.GetTypes().Where(t => t.IsSubclassOf(baseType)).ToList();
            return types.Select(t =>
            {
                // GetConstructor with an empty type array finds only a public instance constructor
                // that takes no arguments.
                ConstructorInfo ci = t.GetConstructor(new Type[0]);
                if (ci != null)
                {
                    return (AppProperties)ci.Invoke(null);
                }
                string msg = string.Format("{0} doit avoir un constructeur public sans argument.", t.Name);
                throw new MissingMethodException(msg);
            }).ToArray();
        }

        private static void Initialize()
        {
            // The registry is created before registering so that Register has a dictionary to add
            // to.
            _appsProperties = new Dictionary<string, AppProperties>();
            AppProperties.Register(AppProperties.GetAppsProperties());
        }

        /// <summary>
        /// Adds each non-null profile under its Radical. If a radical is already present, the
        /// earlier entry is kept, so a second profile with the same radical has no effect until the
        /// first one is unregistered.
        /// </summary>
        public static void Register(params AppProperties[] appsProperties)
        {
            if (appsProperties == null)
            {
                throw new ArgumentNullException("appsProperties");
            }
            foreach (AppProperties appProperties in appsProperties)
            {
                if (appProperties != null && !_appsProperties.ContainsKey(appProperties.Radical))
                {
                    _appsProperties.Add(appProperties.Radical, appProperties);
                }
            }
        }

        public static void Unregister(params AppProperties[] appsProperties)
        {
            if (appsProperties == null)
            {
                throw new ArgumentNullException("appsProperties");
            }
            // Each profile is resolved to its radical and removal then goes by radical. Whatever
            // profile is registered under that radical is removed, not only the instance passed
            // in.
            string[] radicals = appsProperties.Select(ap => ap.Radical).ToArray();
            AppProperties.Unregister(radicals);
        }

        /// <summary>
        /// Radicals that are not registered are skipped without error.
        /// </summary>
        public static void Unregister(params string[] radicals)
        {
            if (radicals == null)
            {
                throw new ArgumentNullException("radicals");
            }
            foreach (string radical in radicals)
            {
                if (_appsProperties.ContainsKey(radical))
                {
                    _appsProperties.Remove(radical);
                }
            }
        }

        /// <summary>
        /// Reports false with a null result when the radical is not registered.
        /// </summary>
        public static bool TryGet(string radical, out AppProperties appProperties)
        {
            appProperties = null;
            if (_appsProperties.ContainsKey(radical))
            {
                appProperties = _appsProperties[radical];
            }
            return (appProperties != null);
        }

        #endregion
    }
}
