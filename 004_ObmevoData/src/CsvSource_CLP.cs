/*
 * Specializes the CSV import so that risk phrases are sorted into families and paired into rules
 * as they are imported. The constructor drops three types from the inherited _types array, and
 * ReglePhraseRisque rows come instead from the rules generated here. GetDelegate routes
 * PhraseRisque to ImportPhrasesRisque. That method reads the phrases and sets each phrase's family
 * from its code through GetPhraseKind. It then builds the rules with GetReglesPhrasesRisque and
 * ComputeReglesPhrases, and inserts the phrases and then the rules through the manager. Every
 * other type goes to the base delegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivimex.Data;
using Obmevo.Data;
using System.Globalization;

namespace Obmevo.Data
{
    public class CsvSource_CLP : CsvSource
    {
        /// <summary>
        /// Constructeur.
        /// </summary>
        /// <param name="pbfInfo"></param>
        /// <param name="notifier"></param>
        public CsvSource_CLP(PbfInfo pbfInfo, ProgressNotifier notifier)
            : base(pbfInfo, notifier)
        {
            // supprime les types européens.
            var types = _types.ToList();
            var typesClp = new List<Type>
            {
                typeof(ReglePhraseRisque),
                typeof(ToxiciteAppro),
                typeof(ToxiciteInterdite)
            };
            // Except works as a set difference, so besides removing the three types it also
            // collapses any duplicate entries in the list.
            types = types.Except(typesClp).ToList();
            // The filtered list is written back to the inherited field, so later reads of _types
            // see it without the three types.
            _types = types.ToArray();
        }

        /// <summary>
        /// Retourne le delegate correspondant au type en paramètre.
        /// </summary>
        /// <param name="type">Type d'objet.</param>
        /// <returns>Délégué.</returns>
        public override CsvSourceDelegate GetDelegate(Type type)
        {
            // Only PhraseRisque is redirected here; ImportPhrasesRisque matches the delegate's
            // (manager, type) signature even though it ignores the type.
            if (type == typeof(PhraseRisque))
            {
                return new CsvSourceDelegate(ImportPhrasesRisque);
            }

            return base.GetDelegate(type);
        }

        /// <summary>
        /// Importe les phrases de risque + génération des règles associées.
        /// </summary>
        /// <param name="manager">Manager.</param>
        private void ImportPhrasesRisque(DbManager manager, Type type)
        {
            var phrasesRisque = GetList<PhraseRisque>();
            // With no phrases nothing is inserted, not even rules, since the rules are built only
            // from these phrases.
            if (phrasesRisque == null || phrasesRisque.Count == 0)
            {
                return;
            }

            // Families must be set before GetReglesPhrasesRisque runs, because it selects phrases
            // by Famille.
            phrasesRisque.ForEach((pr) =>
                {
                    pr.Famille = (int) GetPhraseKind(pr.Nom);
                });
            var reglesPhrases = GetReglesPhrasesRisque(phrasesRisque);
            // Phrases are inserted before the rules that refer to their IDs.
            manager.Insert<PhraseRisque>(phrasesRisque);
            manager.Insert<ReglePhraseRisque>(reglesPhrases);
        }

        /// <summary>
        /// Retourne les règles de phrases de risque
        /// </summary>
        /// <param name="phrasesRisque">Phrases de risque.</param>
        /// <returns></returns>
        private List<ReglePhraseRisque> GetReglesPhrasesRisque(List<PhraseRisque> phrasesRisque)
        {
            // Only Kind2, Kind3 and Kind4 produce rules, each family paired with itself. Kind1 and
            // Kind5 phrases get no rules, and phrases of different families are never paired.
            var regles = new List<ReglePhraseRisque>();
            regles.AddRange(ComputeReglesPhrases(phrasesRisque, PhraseKindEnum.Kind2, PhraseKindEnum.Kind2));
            regles.AddRange(ComputeReglesPhrases(phrasesRisque, PhraseKindEnum.Kind3, PhraseKindEnum.Kind3));
            regles.AddRange(ComputeReglesPhrases(phrasesRisque, PhraseKindEnum.Kind4, PhraseKindEnum.Kind4));
            // Distinct depends on how ReglePhraseRisque defines equality; under reference equality
            // every generated rule is kept.
            return regles.Distinct().ToList();
        }

        /// <summary>
        /// Calcul les règles de phrases de risque suivant les familles.
        /// </summary>
        /// <param name="phrasesRisque">Phrases de risque.</param>
        /// <param name="famille1">Famille 1.</param>
        /// <param name="famille2">Famille 2.</param>
        private IEnumerable<ReglePhraseRisque> ComputeReglesPhrases(List<PhraseRisque> phrasesRisque, PhraseKindEnum famille1, PhraseKindEnum famille2)
        {
            // Builds the full cross product of the two families. When famille1 equals famille2,
            // every phrase is paired with itself and each pair appears in both orders, so three
            // Kind3 phrases give 3 x 3 = 9 rules.
            var regles = new List<ReglePhraseRisque>();

            var phrases1 = phrasesRisque.Where(pr => pr.Famille == (int)famille1).ToList();
            // An empty side means no pairs, so an empty list is returned before the second family
            // is filtered.
            if (phrases1.Count == 0)
            {
                return regles;
            }

            var phrases2 = phrasesRisque.Where(pr => pr.Famille == (int)famille2).ToList();
            if (phrases2.Count == 0)
            {
                return regles;
            }

            foreach(var phrase1 in phrases1)
            {
                foreach(var phrase2 in phrases2)
                {
                    regles.Add(new ReglePhraseRisque
                        {
                            IDPhrase1 = phrase1.ID,
                            IDPhrase2 = phrase2.ID,
                            OrigineEnum = OrigineEnum.PC
                        });
                }
            }

            return regles;
        }

        /// <summary>
        /// Retourne la famille de phrase de risque.
        /// </summary>
        /// <param name="code">Code de la phrase de risque.</param>
        /// <returns>Famille de phrase de risque.</returns>
        private PhraseKindEnum GetPhraseKind(string code)
        {
            // A missing code falls into Kind5, the same family as any code that no list matches.
            if (string.IsNullOrEmpty(code))
            {
                return PhraseKindEnum.Kind5;
            }

            // Upper-casing lets lower-case input match the upper-case lists, e.g. "h350i" becomes
            // "H350I" and is Kind1.
            code = code.ToUpper(CultureInfo.InvariantCulture);

            // Famille 1
            var codes = new[]
            {
                "H300", "H301", "H310", "H311", "H330", "H331", "H340", "H350", "H350I",
                "H360F", "H360D", "H360FD", "H360DF", "H370", "H372",
                "R23", "R24", "R25", "R26", "R27", "R28", "R45", "R46", "R49",
                "R60", "R61"
            };

            // The first four lists need an exact match, so a combined code such as "R40/20" is not
            // found here and falls through to the later checks.
            if(codes.Any(c => code == c))
            {
                return PhraseKindEnum.Kind1;
            }

            // Famille 2
            codes = new[]
            {
                "H373"
            };

            if (codes.Any(c => code == c))
            {
                return PhraseKindEnum.Kind2;
            }

            // Famille 3
            codes = new[]
            {
                "H361D", "H361F", "H361FD", "H362", "R62", "R63", "R64"
            };

            if (codes.Any(c => code == c))
            {
                return PhraseKindEnum.Kind3;
            }

            // Famille 4
            codes = new[]
            {
                "H341", "H351", "H371","R40"
            };

            if (codes.Any(c => code == c))
            {
                return PhraseKindEnum.Kind4;
            }

            // Famille 1
            codes = new[]
            {
                "R39", "R48/23", "R48/24", "R48/25"
            };

            // From here codes match by containment, so combined codes are caught: "R39/23/24"
            // contains "R39" and is Kind1, and "R48/20/21" contains "R48/20" and is Kind2. The
            // checks run in order and the first matching list wins.
            if (codes.Any(c => code.IndexOf(c) != -1))
            {
                return PhraseKindEnum.Kind1;
            }

            // Famille 2
            codes = new[]
            {
                "R48/20", "R48/21", "R48/22"
            };

            if (codes.Any(c => code.IndexOf(c) != -1))
            {
                return PhraseKindEnum.Kind2;
            }

            // Famille 4
            codes = new[]
            {
                "R68"
            };

            if (codes.Any(c => code.IndexOf(c) != -1))
            {
                return PhraseKindEnum.Kind4;
            }

            // Anything unmatched ends in Kind5, including "R40/20", which misses the exact "R40"
            // entry and every containment list.
            return PhraseKindEnum.Kind5;
        }
    }
}
