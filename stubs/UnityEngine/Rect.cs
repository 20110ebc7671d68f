// Stand-in for Unity's UnityEngine.Rect: a 2D rectangle by position and size.
using System.Globalization;

namespace UnityEngine {
	/// <summary>
	/// Unlike Unity's Rect, there are no xMin, xMax, center or position members.
	/// </summary>
	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }

		public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
	}
}
