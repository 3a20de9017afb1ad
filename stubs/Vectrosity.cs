// Stand-in for Vectrosity, the line-drawing plug-in: a VectorLine keeps the values it is given
// and draws nothing.
using UnityEngine;

namespace Vectrosity
{
	public enum LineType { Continuous, Discrete }

	public enum Joins { Fill, Weld, None }

	public class VectorLine
	{
		public static Camera camera;

		public string name;
		public Vector3[] points3;
		public Material material;
		public float lineWidth;
		public LineType lineType;
		public Joins joins;
		public bool continuousTexture;
		public bool smoothWidth;
		public float maxWeldDistance;
		public int layer;
		public bool drawAuto;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			points3 = points;
			this.material = material;
			lineWidth = width;
			this.lineType = lineType;
			this.joins = joins;
		}

		public static void SetCamera(Camera cam) { camera = cam; }

		/// <summary>
		/// Only sets drawAuto; Vectrosity's Draw3DAuto redraws the line every frame, which nothing
		/// here does.
		/// </summary>
		public void Draw3DAuto() { drawAuto = true; }
	}
}
