// Stand-in for UnityEngine.UI.LayoutGroup and GridLayoutGroup: the grid settings the scripts read to place their
// slabs. Nothing is laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint
        {
            Flexible = 0,
            FixedColumnCount = 1
        }

        private Vector2 m_CellSize = new Vector2(100f, 100f);
        private int m_ConstraintCount = 2;

        public Vector2 cellSize
        {
            get { return m_CellSize; }
        }

        public Vector2 spacing { get; }

        public Constraint constraint { get; }

        /// <summary>Columns or rows of a fixed grid; at least 1.</summary>
        public int constraintCount
        {
            get { return m_ConstraintCount; }
            set { m_ConstraintCount = Mathf.Max(1, value); }
        }
    }
}
