namespace Apocalypse.CellularAutomata
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    // A class for simple cellular automata, which defines a map of a given size generating a simulation
    // of a couple of sets of rules.
    public class CellularAutomata
    {
        // Size of the x. Should be the width of the map.
        private int sizeX;

        // Size of the y. Should be the height of the map.
        private int sizeY;

        // Map of the cells.
        private int[,] map;

        // Temporary map used to compute the next set of cells.
        private int[,] tempMap;

        // Constructor just takes the width, height and chances for cell types to spawn.
        public CellularAutomata(int sizeX, int sizeY, Dictionary<int, float> chances)
        {
            this.Init(sizeX, sizeY, chances);
        }

        // Constructor which computes the chances to spawn cell types and calls the regular constructor.
        public CellularAutomata(int sizeX, int sizeY, ConfigEntity cellularConfig)
        {
            var dict = new Dictionary<int, float>();
            foreach (var elem in ConfigUtils.ParseDictionary<float>(cellularConfig, "spawn"))
            {
                dict[int.Parse(elem.Key)] = elem.Value;
            }

            this.Init(sizeX, sizeY, dict);
        }

        // The raw map.
        public int[,] Map
        {
            get { return this.map; }
        }

        // Returns the size of the map.
        public int SizeX
        {
            get { return this.sizeX; }
        }

        // Returns the height of the map.
        public int SizeY
        {
            get { return this.sizeY; }
        }

        // Simulates the map given a configuration containing iterations and rulesets.
        public void Simulate(ConfigEntity run, bool logEveryStep = false, int iterations = -1)
        {
            var rulesEntity = run.GetChild("rules");
            List<Rule> rules = new List<Rule>();
            // Rules are read from keys 1, 2, 3 and so on; reading stops at the first missing
            // number, so any rule after a gap is ignored.
            for (int i = 1; rulesEntity.HasChild(i.ToString()); i++)
            {
                rules.Add(new Rule(rulesEntity.GetValue(i.ToString())));
            }

            // A non-negative iterations argument overrides the configured count.
            this.Simulate(iterations >= 0 ? iterations : int.Parse(run.GetValue("iterations")), rules, logEveryStep);
        }

        // Simulate the generation of the map given a number of runs and a set of rules
        public void Simulate(int runs, List<Rule> rules, bool logEveryStep)
        {
            for (var i = 0; i < runs; i++)
            {
                this.SimulateRules(rules);
                if (logEveryStep)
                {
                    this.Log();
                }
            }
        }

        // Logs the map to the output log.
        public void Log()
        {
            string logStr = string.Empty;

            for (var x = 0; x < this.sizeX; x++)
            {
                for (var y = 0; y < this.sizeY; y++)
                {
                    // Each output row is one x column, so the log appears transposed relative to x
                    // and y.
                    logStr += this.map[x, y].ToString("00") + ",";
                }

                logStr += "\n";
            }

            Debug.Log(logStr);
        }

        // Initializes the map with a given width, height and chances for cell spawn.
        private void Init(int sizeX, int sizeY, Dictionary<int, float> chances)
        {
            this.sizeX = sizeX;
            this.sizeY = sizeY;

            this.map = new int[sizeX, sizeY];
            this.tempMap = new int[sizeX, sizeY];

            for (var x = 0; x < sizeX; x++)
            {
                for (var y = 0; y < sizeY; y++)
                {
                    this.map[x, y] = this.GenerateStartingCell(chances);
                }
            }
        }

        // Generates a starting cell based on the chances for which type the cell will be.
        private int GenerateStartingCell(Dictionary<int, float> chances)
        {
            float randVal = UnityEngine.Random.value;
            foreach (var kvp in chances)
            {
                // This is cumulative selection. For example, with chances {1: 0.3, 2: 0.5}, a roll
                // of 0.6 gives 2, and a roll above 0.8 falls through to 0. The result depends on
                // the dictionary's enumeration order.
                randVal -= kvp.Value;
                if (randVal <= 0)
                {
                    return kvp.Key;
                }
            }

            return 0;
        }

        // Simulates a map based on a collection of rules.
        private void SimulateRules(List<Rule> rules)
        {
            for (var x = 0; x < this.sizeX; x++)
            {
                for (var y = 0; y < this.sizeY; y++)
                {
                    // Every cell reads the previous generation, so results do not depend on scan
                    // order.
                    this.tempMap[x, y] = this.SimulateCell(x, y, this.map, rules);
                }
            }

            // The buffers are swapped rather than copied; the old map becomes scratch space for
            // the next run.
            var temp = this.tempMap;
            this.tempMap = this.map;
            this.map = temp;
        }

        // Simulates a single cell of the map.
        private int SimulateCell(int x, int y, int[,] map, List<Rule> rules)
        {
            var cellCounts = new Dictionary<int, int>();
            for (var x2 = -1; x2 <= 1; x2++)
            {
                for (var y2 = -1; y2 <= 1; y2++)
                {
                    if (x2 == 0 && y2 == 0)
                    {
                        continue;
                    }

                    var mapX = x + x2;
                    var mapY = y + y2;
                    // Out-of-bounds neighbours are skipped, so edge cells see at most 5 neighbours
                    // and corner cells 3.
                    if (mapX < 0 || mapX >= this.sizeX || mapY < 0 || mapY >= this.sizeY)
                    {
                        continue;
                    }

                    var cellNum = map[mapX, mapY];
                    if (!cellCounts.ContainsKey(cellNum))
                    {
                        cellCounts[cellNum] = 0;
                    }

                    cellCounts[cellNum]++;
                }
            }

            // The first matching rule wins; if none match, the cell keeps its type.
            foreach (var r in rules)
            {
                var result = r.DoesMatch(map[x, y], cellCounts);
                if (result)
                {
                    return r.resultType;
                }
            }

            return map[x, y];
        }
    }
}
