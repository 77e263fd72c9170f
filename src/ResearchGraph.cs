using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The research tree laid on a grid for the research panel. The column is the depth in the tree
/// (a research sits one column right of the research it requires); each leaf takes a row of its
/// own and a research shares the row of its first dependent, so the arrows run to the right.
/// Contents lists the grid row by row, SizeX cells a row, empty cells being IsNull researches.
/// </summary>
public class ResearchGraph : IContainer<Research>
{
    private Dictionary<string, Research> researchById = new Dictionary<string, Research>();
    private List<Research> cells = new List<Research>();

    public event Action onChanged;
    public event Action onRefreshed;
    public event Action onDestroyed;

    public ResearchGraph(IEnumerable<Research> researches)
    {
        var all = researches.ToList();
        foreach (var research in all)
        {
            researchById[research.Id] = research;
        }

        // Children in config order, keyed by the required research.
        var children = new Dictionary<string, List<Research>>();
        var roots = new List<Research>();
        foreach (var research in all)
        {
            var required = research.Type.ResearchRequired;
            if (required == null || !researchById.ContainsKey(required.Id))
            {
                roots.Add(research);
                continue;
            }
            if (!children.ContainsKey(required.Id))
            {
                children[required.Id] = new List<Research>();
            }
            children[required.Id].Add(research);
        }

        var positions = new Dictionary<Research, KeyValuePair<int, int>>();
        int rowCount = 0;
        foreach (var root in roots)
        {
            Place(root, 0, children, positions, ref rowCount);
        }

        SizeX = positions.Count == 0 ? 0 : positions.Values.Max(p => p.Key) + 1;

        var grid = new Research[rowCount, SizeX];
        foreach (var position in positions)
        {
            grid[position.Value.Value, position.Value.Key] = position.Key;
        }
        for (int y = 0; y < rowCount; y++)
        {
            for (int x = 0; x < SizeX; x++)
            {
                cells.Add(grid[y, x] ?? new Research(null));
            }
        }
    }

    /// <summary>
    /// The number of grid columns.
    /// </summary>
    public int SizeX { get; private set; }

    public IEnumerable<Research> Contents
    {
        get { return cells; }
    }

    /// <summary>
    /// Null when no research has the id.
    /// </summary>
    public Research GetById(string id)
    {
        Research research;
        return id != null && researchById.TryGetValue(id, out research) ? research : null;
    }

    /// <summary>
    /// Places the subtree of research at the given column and returns the research's row.
    /// </summary>
    private static int Place(Research research, int column, Dictionary<string, List<Research>> children, Dictionary<Research, KeyValuePair<int, int>> positions, ref int rowCount)
    {
        int row;
        List<Research> dependents;
        if (children.TryGetValue(research.Id, out dependents))
        {
            row = -1;
            foreach (var dependent in dependents)
            {
                int childRow = Place(dependent, column + 1, children, positions, ref rowCount);
                if (row < 0)
                {
                    row = childRow;
                }
            }
        }
        else
        {
            row = rowCount++;
        }

        positions[research] = new KeyValuePair<int, int>(column, row);
        return row;
    }
}
