// Stand-in for Unity's 2D physics queries and colliders: Physics2D.OverlapPoint finds the active, enabled Collider2D whose world box holds a point (lowest z wins).
namespace UnityEngine {
	public static class Physics2D {
		public static Collider2D OverlapPoint(Vector2 point) {
			Collider2D best = null;
			foreach (var c in Object.FindObjectsOfType<Collider2D>()) {
				if (!c.enabled || !c.gameObject.activeInHierarchy || !c.OverlapPoint(point)) { continue; }
				if (best == null || c.transform.position.z < best.transform.position.z) { best = c; }
			}
			return best;
		}
	}

	public class Collider2D : Behaviour {
		public Vector2 offset;

		// Local size of the box; a plain collider is a 1 x 1 box.
		protected virtual Vector2 LocalSize => Vector2.one;

		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale;
				Vector2 size = LocalSize;
				return new Bounds(transform.position + new Vector3(offset.x * s.x, offset.y * s.y, 0f),
					new Vector3(System.Math.Abs(size.x * s.x), System.Math.Abs(size.y * s.y), 0f));
			}
		}

		public bool OverlapPoint(Vector2 point) {
			Bounds b = bounds; Vector3 lo = b.min, hi = b.max;
			return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y;
		}
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;
		protected override Vector2 LocalSize => size;
	}
}
