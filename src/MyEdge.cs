/*
 * Holds a 2D line segment as two endpoints, which can be printed as comma-separated coordinates.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Vectrosity;

public class MyEdge
{
		public Vector2 p1;
		public Vector2 p2;

		public MyEdge (Vector2 p1, Vector2 p2)
		{
				this.p1 = p1;
				this.p2 = p2;
		}

		public override string ToString ()
		{
				// For example, endpoints (1,2) and (3,4) print as "1,2 - 3,4".
				return string.Format ("{0},{1} - {2},{3}", p1.x, p1.y, p2.x, p2.y);
		}
}
