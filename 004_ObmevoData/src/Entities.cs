/*
 * Defines farm data records, each mapped by attributes to a database table, a named JSON table
 * and, in all but StadeVegetatif, a tab-separated file whose column names the attributes give.
 * Most records take their identity from a string ID alone: Equals compares IDs with string.Equals
 * and GetHashCode hashes the same ID, so records that share an ID collapse into one entry in hash
 * sets and dictionaries whatever their other fields hold. PhraseRisqueAppro and ToxiciteAppro
 * compare on two keys together. ReglePhraseRisque treats its two phrase IDs as an unordered pair
 * through one normalized key used by CleUnique and GetHashCode. Preference holds settings and
 * derives combined flags and display values from them.
 */
using System;
using System.Collections.Generic;
using Mivimex;
using Mivimex.Data.Mapping;

namespace Obmevo.Data
{
    /// <summary>
    /// Farm record, identified by ID only: two instances with the same ID but different names are
    /// equal.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "Farms")]
    [CsvTable(Name = "EXPLOITATION.tsv")]
    public class Exploitation
    {
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 50), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// The CSV text for this flag is read through BooleanCsvParser; the database and JSON
        /// mappings name no parser.
        /// </summary>
        [DbColumn, JsonColumn(Name = "Default"), CsvColumn(Parser = typeof(BooleanCsvParser))]
        public bool Defaut { get; set; }

        /// <summary>
        /// The as cast gives null for a null argument or any other type, so both return false. The
        /// static string.Equals also makes two null IDs equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            Exploitation that = obj as Exploitation;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            // A null ID hashes to 0, so two records with null IDs, which Equals treats as equal,
            // also share a hash code.
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            // ToString never returns null; a record without a name shows as an empty string.
            return Nom != null ? Nom : string.Empty;
        }
    }
    
    /// <summary>
    /// Supply family record that follows the same rule: equality and hashing use ID alone, and
    /// IDTypeFamille plays no part in either.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "SupplyFamilies")]
    [CsvTable(Name = "FAMILLE_APPRO.tsv")]
    public class FamilleAppro
    {
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 40), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// The CSV column name is given explicitly as ID_TYPE_FAMILLE, while the JSON key is
        /// FamilyTypeId.
        /// </summary>
        [DbColumn, JsonColumn(Name = "FamilyTypeId"), CsvColumn(Name = "ID_TYPE_FAMILLE")]
        public string IDTypeFamille { get; set; }

        /// <summary>
        /// Two families with the same ID but different IDTypeFamille values still compare equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            FamilleAppro that = obj as FamilleAppro;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }

    /// <summary>
    /// Target family record with only an ID and a name; identity rests on ID.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "TargetFamilies")]
    [CsvTable(Name = "FAMILLE_CIBLE.tsv")]
    public class FamilleCible
    {
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 40), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// Equality by ID, with the same null handling as the other ID-keyed records.
        /// </summary>
        public override bool Equals(object obj)
        {
            FamilleCible that = obj as FamilleCible;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }

    /// <summary>
    /// Burying mode record, identified by ID and displayed by Nom.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "BuryingModes")]
    [CsvTable(Name = "MODE_ENFOUISSEMENT.tsv")]
    public class ModeEnfouissement
    {
        /// <summary>
        /// Vide is one shared static instance with an empty ID and a null Nom, so its ToString
        /// gives an empty string. Any other ModeEnfouissement whose ID is equal compares equal to
        /// it.
        /// </summary>
        public static readonly ModeEnfouissement Vide = new ModeEnfouissement() { ID = string.Empty };

        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 30), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// Only ID counts, so a record loaded from any of the three sources matches Vide or another
        /// record through its ID alone.
        /// </summary>
        public override bool Equals(object obj)
        {
            ModeEnfouissement that = obj as ModeEnfouissement;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }

    /// <summary>
    /// Operation record, identified by ID; IDCategorie is stored but ignored by Equals and
    /// GetHashCode.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "Operations")]
    [CsvTable(Name = "OPERATION.tsv")]
    public class Operation
    {
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 30), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// The CSV column is ID_CATEGORIE_OPERATION and the JSON key is CategoryId, so the names
        /// differ between the two formats.
        /// </summary>
        [DbColumn, JsonColumn(Name = "CategoryId"), CsvColumn(Name = "ID_CATEGORIE_OPERATION")]
        public string IDCategorie { get; set; }
        
        public override bool Equals(object obj)
        {
            Operation that = obj as Operation;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }

    /// <summary>
    /// Plot record carrying its farm, campaign and crop IDs, several float surface figures and a
    /// start and end date. Identity is ID alone.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "Plots")]
    [CsvTable(Name = "PARCELLE.tsv")]
    public class Parcelle
    {
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        /// <summary>
        /// Nom has the widest database size in this document, 80.
        /// </summary>
        [DbColumn(Size = 80), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// Plain string references; nothing in this class checks that they match an existing
        /// record.
        /// </summary>
        [DbColumn, JsonColumn(Name = "FarmId"), CsvColumn(Name = "ID_EXPLOITATION")]
        public string IDExploitation { get; set; }

        [DbColumn, JsonColumn(Name = "CampaignId"), CsvColumn(Name = "ID_CAMPAGNE")]
        public string IDCampagne { get; set; }

        [DbColumn, JsonColumn(Name = "CropId"), CsvColumn(Name = "ID_CULTURE")]
        public string IDCulture { get; set; }

        /// <summary>
        /// TYPE_CULTURE is marked Optional in the CSV mapping, as are SURFACE_SPE_FIENTE,
        /// SURFACE_SPE_AUTRE and the four SURFACE_ZNT columns. Every other CSV column of this class
        /// has no such flag.
        /// </summary>
        [DbColumn, CsvColumn(Name = "TYPE_CULTURE", Optional = true), JsonColumn(Name = "CropType")]
        public string IDTypeCulture { get; set; }

        /// <summary>
        /// The surfaces are float properties; none of them is checked against the others or against
        /// zero here.
        /// </summary>
        [DbColumn, JsonColumn(Name = "Surface"), CsvColumn(Name = "SURFACE_TOTALE")]
        public float Surface { get; set; }

        [DbColumn, JsonColumn(Name = "ManurePss"), CsvColumn(Name = "SURFACE_SPE_FUMIER")]
        public float SPEFumier { get; set; }

        [DbColumn, JsonColumn(Name = "SlurryPss"), CsvColumn(Name = "SURFACE_SPE_LISIER")]
        public float SPELisier { get; set; }

        [DbColumn, JsonColumn(Name = "DroppingsPss"), CsvColumn(Name = "SURFACE_SPE_FIENTE", Optional = true)]
        public float SPEFiente { get; set; }

        [DbColumn, JsonColumn(Name = "OtherPss"), CsvColumn(Name = "SURFACE_SPE_AUTRE", Optional = true)]
        public float SPEAutre { get; set; }

        [DbColumn, JsonColumn(Name = "Nss"), CsvColumn(Name = "SURFACE_SNE")]
        public float SNE { get; set; }

        [DbColumn, JsonColumn(Name = "Nta5Surface"), CsvColumn(Name = "SURFACE_ZNT_5", Optional = true)]
        public float SZNT5 { get; set; }

        [DbColumn, JsonColumn(Name = "Nta20Surface"), CsvColumn(Name = "SURFACE_ZNT_20", Optional = true)]
        public float SZNT20 { get; set; }

        [DbColumn, JsonColumn(Name = "Nta50Surface"), CsvColumn(Name = "SURFACE_ZNT_50", Optional = true)]
        public float SZNT50 { get; set; }

        [DbColumn, JsonColumn(Name = "Nta100Surface"), CsvColumn(Name = "SURFACE_ZNT_100", Optional = true)]
        public float SZNT100 { get; set; }

        /// <summary>
        /// Both dates are read from CSV through DateTimeCsvParser.
        /// </summary>
        [DbColumn, JsonColumn(Name = "StartDate"), CsvColumn(Name = "DATE_DEBUT", Parser = typeof(DateTimeCsvParser))]
        public DateTime DateDebut { get; set; }

        [DbColumn, JsonColumn(Name = "EndDate"), CsvColumn(Name = "DATE_FIN", Parser = typeof(DateTimeCsvParser))]
        public DateTime DateFin { get; set; }

        /// <summary>
        /// NomCampagne, NomCulture and NomUnite carry no mapping attributes, and Equals,
        /// GetHashCode and ToString ignore them.
        /// </summary>
        public string NomCampagne { get; set; }
        public string NomCulture { get; set; }
        public string NomUnite { get; set; }


        /// <summary>
        /// Two plots with the same ID are equal even when their surfaces or dates differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            Parcelle that = obj as Parcelle;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }

    /// <summary>
    /// Risk phrase record. Famille and Interdite map to the database and JSON only, with no
    /// CsvColumn attribute, although the class is tied to PHRASE_RISQUE.tsv.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "RiskPhrases")]
    [CsvTable(Name = "PHRASE_RISQUE.tsv")]
    public class PhraseRisque
    {
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 30), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// Famille is an int exposed in JSON as MixtureKind.
        /// </summary>
        [DbColumn, JsonColumn(Name = "MixtureKind")]
        public int Famille { get; set; }

        [DbColumn, JsonColumn(Name = "Forbidden")]
        public bool Interdite { get; set; }

        /// <summary>
        /// Identity is ID alone; Famille and Interdite do not affect equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            PhraseRisque that = obj as PhraseRisque;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }        
    }

    /// <summary>
    /// Link record pairing a supply ID with a phrase ID. Identity is the pair, and there is no
    /// separate ID.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "SupplyRiskPhrases")]
    [CsvTable(Name = "PHRASE_RISQUE_APPRO.tsv")]
    public class PhraseRisqueAppro
    {
        /// <summary>
        /// IDAppro and IDPhrase are the only mapped columns; NomAppro and NomPhrase below have no
        /// attributes.
        /// </summary>
        [DbColumn, JsonColumn(Name = "SupplyId"), CsvColumn(Name = "ID_APPRO")]
        public string IDAppro { get; set; }

        [DbColumn, JsonColumn(Name = "PhraseId"), CsvColumn(Name = "ID_PHRASE")]
        public string IDPhrase { get; set; }

        public string NomAppro { get; set; }
        public string NomPhrase { get; set; }

        public override bool Equals(object obj)
        {
            PhraseRisqueAppro that = obj as PhraseRisqueAppro;
            if (that == null)
                return false;

            // Both IDs must match. For example, (A1, P1) equals (A1, P1) but not (A1, P2), and
            // order matters here, unlike ReglePhraseRisque.
            return string.Equals(this.IDAppro, that.IDAppro) && string.Equals(this.IDPhrase, that.IDPhrase);
        }

        public override int GetHashCode()
        {
            // The hash is taken from the two IDs joined with no separator, so ("AB", "C") and
            // ("A", "BC") share the hash of "ABC" while Equals still keeps them apart. If either
            // ID is null the hash is 0, and Equals never separates records with identical IDs, so
            // the hash contract holds.
            if (IDAppro != null && IDPhrase != null)
                return (IDAppro + IDPhrase).GetHashCode();
            else
                return 0;
        }

        public override string ToString()
        {
            // string.Format writes null names as empty text, so a link with no names loaded shows
            // as ", ".
            return string.Format("{0}, {1}", NomAppro, NomPhrase);
        }
    }

    /// <summary>
    /// Représente les préférences actuelles.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "Settings")]
    [CsvTable(Name = "PREFERENCE.tsv")]
    public class Preference
    {
        /// <summary>
        /// Obtient une valeur indication si le programme actuel vérifie les produits 
        /// en fonction de la volonté suivant l'homoglation et le type de mixture chimique.
        /// </summary>
        [DbColumn, JsonColumn(Name = "CheckApproval"), CsvColumn(Name = "CONTROLE_HOMOLOGATION", Parser=typeof(BooleanCsvParser))]
        public bool ControleHomologation { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant le type d'affichage pour l'usage homologation/textuelle.
        /// </summary>
        [DbColumn, JsonColumn(Name = "ApprovalDisplay"), CsvColumn(Name = "MASQUE_COLORE_NON_HOMOLOGUE")]
        public string AffichageHomologation { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si le programme vérifie l'obligation suivant les doses homologuée 
        /// et les doses produits doses/cibles. 
        /// </summary>
        [DbColumn, JsonColumn(Name = "CheckDose"), CsvColumn(Name = "CONTROLE_DOSE", Parser = typeof(BooleanCsvParser))]
        public bool ControleDose { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si le programme gère les doses suivant la cible.
        /// </summary>
        [DbColumn, JsonColumn(Name = "DosePerTarget"), CsvColumn(Name = "DOSE_HOMOLOGUEE_CIBLE", Parser = typeof(BooleanCsvParser))]
        public bool DoseParCible { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si le programme gère les cibles.
        /// </summary>
        [DbColumn, JsonColumn(Name = "ManageTarget"), CsvColumn(Name = "GERE_CIBLE", Parser = typeof(BooleanCsvParser))]
        public bool GereCible { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si le programme vérifie les mixtures chimiques
        /// en fonction des règles attribuées par l'administrateur.
        /// </summary>
        [DbColumn, JsonColumn(Name = "CheckMixture"), CsvColumn(Name = "CONTROLE_MELANGE", Parser = typeof(BooleanCsvParser))]
        public bool ControleMelange { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant le type d'affichage utilisée pour la mixture chimique.
        /// </summary>
        [DbColumn, JsonColumn(Name = "MixtureDisplay"), CsvColumn(Name = "MASQUE_COLORE_MELANGE")]
        public string AffichageMelange { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si les produits masqués devront être affichées lors de l'utilisation du programme.
        /// </summary>
        [DbColumn, JsonColumn(Name = "ShowHiddenSupply"), CsvColumn(Name = "AFFICHE_APPRO_MASQUE", Parser = typeof(BooleanCsvParser))]
        public bool AfficheApproMasque { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si les cultures principales doivent être affichée.
        /// </summary>
        [DbColumn, JsonColumn(Name = "ShowMainCrop"), CsvColumn(Name = "FILTRE_PRINCIPALE", Parser = typeof(BooleanCsvParser), Optional = true)]
        public bool CulturePrincipale { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si les cultures secondaires doivent être affichées.
        /// </summary>
        [DbColumn, JsonColumn(Name = "ShowSecondaryCrop"), CsvColumn(Name = "FILTRE_SECONDAIRE", Parser = typeof(BooleanCsvParser), Optional = true)]
        public bool CultureSecondaire { get; set; }

        /// <summary>
        /// Obtient une valeur indiquant si les cultures intermédiaires doivent être affichées.
        /// </summary>
        [DbColumn, JsonColumn(Name = "ShowIntermediateCrop"), CsvColumn(Name = "FILTRE_INTERMEDIAIRE", Parser = typeof(BooleanCsvParser), Optional = true)]
        public bool CultureIntermediaire { get; set; }

        /// <summary>
        /// True when at least one of the approval, mixture or dose checks is on. With Defaut all
        /// three are false, so this is false.
        /// </summary>
        public bool ControleAppro
        {
            get { return this.ControleHomologation || this.ControleMelange || this.ControleDose; }
        }

        /// <summary>
        /// Obtient une valeur indiquant si le programme vérifie l'obligation suivant l'option
        /// que le programme doit vérifié l'obligation des doses/cible si le programme gère
        /// les doses et cibles.
        /// </summary>
        public bool ControleCibleIndetermine
        {
            // False only when the program both manages targets and manages doses per target. With
            // Defaut, GereCible is true and DoseParCible is false, so this is true.
            get { return !this.GereCible || !this.DoseParCible; }
        }

        /// <summary>
        /// Obtient le type d'affichage pour l'usage homologation/textuelle.
        /// </summary>
        public PreferenceAffichage TypeAffichageHomologation
        {
            // The getter looks up the PreferenceAffichage matching the stored string through
            // EnumClass.GetValue. The setter stores value.ID, so only the ID string is saved in
            // the mapped AffichageHomologation column.
            get { return EnumClass<string, PreferenceAffichage>.GetValue(this.AffichageHomologation); }
            set { this.AffichageHomologation = value.ID; }
        }

        /// <summary>
        /// Obtient le type d'affichage utilisée pour la mixture chimique.
        /// </summary>
        public PreferenceAffichage TypeAffichageMelange
        {
            // Same mapping as TypeAffichageHomologation, but backed by AffichageMelange.
            get { return EnumClass<string, PreferenceAffichage>.GetValue(this.AffichageMelange); }
            set { this.AffichageMelange = value.ID; }
        }

        /// <summary>
        /// Représent les préférences par défaut.
        /// </summary>
        public static readonly Preference Defaut = new Preference
        {
            ControleHomologation = false,
            TypeAffichageHomologation = PreferenceAffichage.Aucune,
            ControleDose = false,
            DoseParCible = false,
            GereCible = true,
            ControleMelange = false,
            TypeAffichageMelange = PreferenceAffichage.Aucune,
            AfficheApproMasque = true,
            CultureIntermediaire = false,
            CulturePrincipale = false,
            CultureSecondaire = false
        };
    }

    /// <summary>
    /// Mixing rule between two risk phrases. Both phrase IDs are marked as primary key in the
    /// database, and the pair is treated as unordered: (P1, P2) and (P2, P1) are the same rule.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "RiskPhraseRules")]
    [CsvTable(Name = "REGLE_MELANGE_PHRASE_RISQUE.tsv")]
    public class ReglePhraseRisque
    {
        [DbColumn(PrimaryKey = true), JsonColumn(Name = "PhraseId1"), CsvColumn(Name = "ID_PHRASE1")]
        public string IDPhrase1 { get; set; }

        [DbColumn(PrimaryKey = true), JsonColumn(Name = "PhraseId2"), CsvColumn(Name = "ID_PHRASE2")]
        public string IDPhrase2 { get; set; }

        /// <summary>
        /// Origine holds the raw string that OrigineEnum reads and writes.
        /// </summary>
        [DbColumn, JsonColumn(Name = "Origin")]
        public string Origine { get; set; }

        /// <summary>
        /// The order-independent key of the pair, built by GetCleUnique; it is null when either ID
        /// is null.
        /// </summary>
        public string CleUnique { get { return GetCleUnique(this.IDPhrase1, this.IDPhrase2); } }

        /// <summary>
        /// NomPhrase1 and NomPhrase2 are unmapped and serve only ToString.
        /// </summary>
        public string NomPhrase1 { get; set; }
        public string NomPhrase2 { get; set; }

        /// <summary>
        /// The getter passes OrigineEnum.Isa360 as the fallback value to GetValueOrDefault. The
        /// setter stores the enum value's ID in Origine.
        /// </summary>
        public OrigineEnum OrigineEnum
        {
            get { return EnumClass<string, OrigineEnum>.GetValueOrDefault(Origine, OrigineEnum.Isa360); }
            set { this.Origine = value.ID; }
        }

        /// <summary>
        /// Equals first finds how each pair is ordered, then compares the IDs position by position
        /// when both pairs have the same order, and crosswise when they do not. Example: this (A,
        /// B) has val1 &lt; 0 and that (B, A) has val2 &gt; 0, so the crosswise test compares A
        /// with A and B with B, and they are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var that = obj as ReglePhraseRisque; 
            if (that == null)
                return false;

            // string.Compare uses the current culture's ordering and places null before any
            // string, while the equality tests below use string.Equals.
            var val1 = string.Compare(IDPhrase1, IDPhrase2);
            var val2 = string.Compare(that.IDPhrase1, that.IDPhrase2);

            // This branch covers this pair when it is ascending or both IDs are equal.
            if (val1 <= 0)
            {
                if (val2 <= 0)
                    return string.Equals(this.IDPhrase1, that.IDPhrase1) && string.Equals(this.IDPhrase2, that.IDPhrase2);
                else
                    return string.Equals(this.IDPhrase1, that.IDPhrase2) && string.Equals(this.IDPhrase2, that.IDPhrase1);
            }
            else
            {
                // This branch covers this pair when it is descending; a descending other pair
                // lines up position by position.
                if (val2 > 0)
                    return string.Equals(this.IDPhrase1, that.IDPhrase1) && string.Equals(this.IDPhrase2, that.IDPhrase2);
                else
                    return string.Equals(this.IDPhrase1, that.IDPhrase2) && string.Equals(this.IDPhrase2, that.IDPhrase1);
            }
            
        }

        /// <summary>
        /// The hash is taken from the normalized key, so (A, B) and (B, A) get the same hash, as
        /// Equals requires. A pair with a null ID hashes to 0.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(this.IDPhrase1, this.IDPhrase2);
        }

        /// <summary>
        /// Builds the unordered key from raw IDs without needing an instance: the smaller ID by
        /// string.Compare comes first. Example: ("P2", "P1") gives "P1P2", and so does ("P1",
        /// "P2").
        /// </summary>
        internal static string GetCleUnique(string idPhrase1, string idPhrase2)
        {
            if (idPhrase1 == null || idPhrase2 == null)
                return null;

            // When the IDs compare equal the result is simply the two joined, for example ("P1",
            // "P1") gives "P1P1".
            return string.Compare(idPhrase1, idPhrase2) <= 0 ? idPhrase1 + idPhrase2 : idPhrase2 + idPhrase1;
        }

        /// <summary>
        /// Static so that a hash can be computed from two IDs without building a rule; it agrees
        /// with the instance GetHashCode.
        /// </summary>
        internal static int GetHashCode(string idPhrase1, string idPhrase2)
        {
            var cleUnique = GetCleUnique(idPhrase1, idPhrase2);
            return cleUnique != null ? cleUnique.GetHashCode() : 0;
        }

        public override string ToString()
        {
            // Shows the two phrase names, with null names written as empty text.
            return string.Format("{0}, {1}", NomPhrase1, NomPhrase2);
        }
    }

    /// <summary>
    /// Représentation d'un stade végétatif.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "VegetativeStages")]
    public class StadeVegetatif
    {
        /// <summary>
        /// Vide is one shared static instance with an empty ID and a null Nom. Equality by ID makes
        /// any stage with an equal ID match it.
        /// </summary>
        public static readonly StadeVegetatif Vide = new StadeVegetatif { ID = string.Empty };

        /// <summary>
        /// L'identificateur unique.
        /// </summary>
        [DbColumn, JsonColumn(Name = "Id")]
        public string ID { get; set; }

        /// <summary>
        /// Le nom du stade végétatif.
        /// </summary>
        [DbColumn(Size = 40), JsonColumn(Name = "Name")]
        public string Nom { get; set; }

        /// <summary>
        /// L'identificateur de la culture associé.
        /// </summary>
        public string IDCulture { get; set; }

        /// <summary>
        /// Identity is ID alone; IDCulture, which has no mapping attribute, is not compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            StadeVegetatif that = obj as StadeVegetatif;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }

    /// <summary>
    /// Link between a supply ID and a toxicity value, identified by the pair.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "SupplyToxicities")]
    [CsvTable(Name = "TOXICITE_APPRO.tsv")]
    public class ToxiciteAppro
    {
        [DbColumn, JsonColumn(Name = "SupplyId"), CsvColumn(Name = "ID_APPRO")]
        public string IDAppro { get; set; }

        [DbColumn, JsonColumn(Name = "Toxicity"), CsvColumn]
        public string Toxicite { get; set; }

        /// <summary>
        /// Both IDAppro and Toxicite must match for two records to be equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            ToxiciteAppro that = obj as ToxiciteAppro;
            if (that == null)
                return false;

            return string.Equals(this.IDAppro, that.IDAppro) && string.Equals(this.Toxicite, that.Toxicite);
        }

        public override int GetHashCode()
        {
            // The two strings are joined before hashing, so ("X1", "T") and ("X", "1T") collide on
            // purpose-free grounds while Equals still keeps them apart. A null in either field
            // gives 0.
            return this.IDAppro != null && this.Toxicite != null ? (this.IDAppro + this.Toxicite).GetHashCode() : 0;
        }

        /// <summary>
        /// The output includes the type name and both raw values, and null values appear as empty
        /// text.
        /// </summary>
        public override string ToString()
        {
            return string.Format("ToxiciteAppro({0}, {1})", this.IDAppro, this.Toxicite);
        }
    }

    /// <summary>
    /// Forbidden toxicity, identified by the toxicity string itself rather than by an ID; in CSV it
    /// is read from the TOXICITE1 column.
    /// </summary>
    [DbTable]
    [JsonTable(Name = "ForbiddenToxicities")]
    [CsvTable(Name = "REGLE_MELANGE_TOXICITE.tsv")]
    public class ToxiciteInterdite
    {
        /// <summary>
        /// Obtient la toxicité.
        /// </summary>
        [DbColumn, JsonColumn(Name = "Toxicity"), CsvColumn(Name = "TOXICITE1")]
        public string Toxicite { get; set; }

        /// <summary>
        /// Two entries with the same toxicity are equal, so a hash set holds each forbidden
        /// toxicity once.
        /// </summary>
        public override bool Equals(object obj)
        {
            ToxiciteInterdite that = obj as ToxiciteInterdite;
            if (that == null)
                return false;

            return string.Equals(this.Toxicite, that.Toxicite);
        }

        public override int GetHashCode()
        {
            return this.Toxicite != null ? this.Toxicite.GetHashCode() : 0;
        }

        /// <summary>
        /// ToString shows the toxicity, or an empty string when it is null.
        /// </summary>
        public override string ToString()
        {
            return Toxicite != null ? Toxicite : string.Empty;
        }
    }

    /// <summary>
    /// Représente un type de famille d'aprovisionnement
    /// </summary>
    [DbTable]
    [JsonTable(Name = "SupplyFamilyTypes")]
    [CsvTable(Name = "TYPE_FAMILLE_APPRO.tsv")]
    public class TypeFamilleAppro
    {
        /// <summary>
        /// Identity and display follow the ID/Nom pattern of the other single-key records.
        /// </summary>
        [DbColumn, JsonColumn(Name = "Id"), CsvColumn]
        public string ID { get; set; }

        [DbColumn(Size = 40), JsonColumn(Name = "Name"), CsvColumn]
        public string Nom { get; set; }

        /// <summary>
        /// Equality by ID only, with two null IDs equal and hashing to 0.
        /// </summary>
        public override bool Equals(object obj)
        {
            TypeFamilleAppro that = obj as TypeFamilleAppro;
            if (that == null)
                return false;

            return string.Equals(this.ID, that.ID);
        }

        public override int GetHashCode()
        {
            return this.ID != null ? this.ID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return Nom != null ? Nom : string.Empty;
        }
    }
}
