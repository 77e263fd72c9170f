// Stands in for Vectrosity's VectorLine: a line given by its points and settings. It keeps them for the game
// to read and change; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		private readonly GameObject lineObject;

		private VectorLine(string name, Vector3[] points)
		{
			lineObject = new GameObject(name);
			// Vectrosity draws 3D lines with a renderer on the line's own object.
			lineObject.AddComponent<LineRenderer>();
			points3 = new List<Vector3>(points);
		}

		/// <summary>The line's points, in the space of <see cref="drawTransform"/> when that is set.</summary>
		public List<Vector3> points3 { get; set; }

		/// <summary>The transform whose position, rotation and scale the points follow.</summary>
		public Transform drawTransform { get; set; }

		public Texture texture { get; set; }

		public float lineWidth { get; set; }

		/// <summary>True when the texture runs on along the whole line instead of restarting at each segment.</summary>
		public bool continuousTexture { get; set; }

		/// <summary>How many times the texture repeats per unit of line length relative to its width.</summary>
		public float textureScale { get; set; }

		/// <summary>The transform of the object that carries the line's renderer.</summary>
		public RectTransform rectTransform { get { return (RectTransform)lineObject.transform; } }

		/// <summary>Makes a 3D line with the given points, which stays drawn as they change.</summary>
		public static VectorLine SetLine3D(Color color, params Vector3[] points)
		{
			return new VectorLine("Line", points);
		}

		/// <summary>Destroys the line's object and clears the reference.</summary>
		public static void Destroy(ref VectorLine line)
		{
			if (line == null)
			{
				return;
			}
			Object.Destroy(line.lineObject);
			line = null;
		}

		/// <summary>
		/// Places the existing points evenly on a circle in the XY plane around <paramref name="origin"/>,
		/// starting at the top and going clockwise; the last point closes the circle on the first.
		/// </summary>
		public void MakeCircle(Vector3 origin, float radius)
		{
			int segments = points3.Count - 1;
			if (segments < 1)
			{
				Debug.LogError("VectorLine.MakeCircle: the line needs at least two points");
				return;
			}
			for (int i = 0; i <= segments; i++)
			{
				float radians = i * 2f * Mathf.PI / segments;
				points3[i] = new Vector3(origin.x + radius * (float)System.Math.Sin(radians), origin.y + radius * (float)System.Math.Cos(radians), origin.z);
			}
		}

		/// <summary>Redraws the line from its current points. Nothing is drawn here: the points held are what the line shows.</summary>
		public void Draw3D()
		{
		}
	}
}
