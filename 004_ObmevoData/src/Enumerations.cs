/*
 * Named value sets shared across the data layer: supply families, file compatibility results,
 * input alert kinds, and crop, operation, surface and unit types.
 */
namespace Obmevo.Data {

    public enum FamilleApproEnum {
        Autre,
        Boues,
        MatieresOrganiques
    }

    public enum PbfCompatibility {
        Ok,
        CEOutDated,
        PCOutDated,
        Incompatible
    }

    public enum PhraseKindEnum {
        /// <summary>
        /// Values start at 1, so default(PhraseKindEnum), which is 0, matches no named member.
        /// </summary>
        Kind1 = 1,
        Kind2 = 2,
        Kind3 = 3,
        Kind4 = 4,
        Kind5 = 5,
    }

    public enum TypeAlerteSaisie {
        Intervention,
        InterventionParcelles,
        InterventionAppros,
        ApproHomologation,
        ApproMelange,
        ApproDoseHomologuee
    }

    public enum TypeCultureEnum {
        Autre = 0,
        Principale = 1,
        Secondaire = 2,
        Intermediaire = 3
    }

    public enum TypeFamilleApproEnum {
        /// <summary>
        /// Divers is 0 and is the fallback PbsXmlWriter uses when a supply has no family record.
        /// </summary>
        Divers = 0,
        Exclu = 1,
        Fertilisant = 2,
        Phytosanitaire = 3,
        Semence = 4
    }

    public enum TypeOperationEnum {
        Autre = 0,
        Fertilisation = 1,
        Phytosanitaire = 2
    }

    public enum TypeSurfaceEnum {
        Autre = 0,
        ST = 1,
        SPEFumier = 2,
        SPELiser = 3,
        SPELiserFumier = 4,
        SPEFiente = 5,
        SPEAutre = 6,
        SNE = 7,  //Non Epandable
        ZNT5 = 8,
        ZNT20 = 9, 
        ZNT50 = 10,
        ZNT100 = 11
    }

    public enum TypeUniteEnum {
        Autre = 0,
        DoseSemence = 1
    }
}
