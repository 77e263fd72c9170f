using System.Collections.Generic;

namespace Apocalypse.CellularAutomata
{
    // One transition rule of the cellular automata, parsed from a string of the form
    // "<cellType>,<neighbourType>:<condition>,<resultType>,<chance>". For example "0,1:>2,1,1" turns a cell of type 0
    // with more than 2 neighbours of type 1 into type 1, always. The condition is a neighbour count written as in the
    // config conditions: ">2" (above), ">e2" (at least), "<2" (below), "<e2" (at most) or "2" (exactly). The chance
    // (0 to 1) may be left out and is then 1.
    public class Rule
    {
        // The type the cell becomes when the rule matches.
        public int resultType;

        // The type of cell the rule applies to.
        private int cellType;

        // The type of neighbour that is counted.
        private int neighbourType;

        // The condition on the neighbour count, checked by ConfigUtils.CheckCondition.
        private string condition;

        // The chance that a matching cell changes.
        private float chance;

        // Parses the rule from its definition string.
        public Rule(string definition)
        {
            string[] sides = definition.Split(':');
            string[] match = sides[0].Split(',');
            string[] result = sides[1].Split(',');

            cellType = int.Parse(match[0].Trim());
            neighbourType = int.Parse(match[1].Trim());

            condition = result[0].Trim();

            resultType = int.Parse(result[1].Trim());
            chance = result.Length > 2 ? float.Parse(result[2].Trim()) : 1f;
        }

        // Returns true when a cell of the given type, with the given counts of neighbours per type, changes into the
        // result type. Neighbour types missing from the counts count as 0.
        public bool DoesMatch(int cell, Dictionary<int, int> neighbourCounts)
        {
            if (cell != cellType)
            {
                return false;
            }

            int count;
            neighbourCounts.TryGetValue(neighbourType, out count);

            if (!ConfigUtils.CheckCondition(count, condition))
            {
                return false;
            }

            // A chance of 1 draws no random number, so such rules leave the random sequence untouched.
            return chance >= 1f || UnityEngine.Random.value < chance;
        }
    }
}
