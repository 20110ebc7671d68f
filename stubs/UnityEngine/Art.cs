// Stand-in for Unity's art assets (Sprite, Texture, Texture2D, Material, AudioClip): blank placeholders that hold their settings and no pixels or samples.
namespace UnityEngine {
	public class Texture : Object {
		public int width, height;
	}

	public class Texture2D : Texture { }

	public class Sprite : Object {
		public Rect rect;
		public Vector2 pivot;

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name, rect = rect, pivot = pivot };
	}

	public class Material : Object {
		public Texture mainTexture;
		public Color color = Color.white;
		public Material() { }
		public Material(Material source) { name = source.name; mainTexture = source.mainTexture; color = source.color; }
	}

	public class AudioClip : Object {
		// Seconds; 0 for a blank clip, so a source playing it stops at once.
		public float length;
	}
}
