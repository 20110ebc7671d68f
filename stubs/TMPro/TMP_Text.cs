// Stand-in for TextMesh Pro's TMPro.TMP_Text: the text and colour of a TextMesh Pro label (nothing is drawn headless).
using UnityEngine.UI;

namespace TMPro {
	// Abstract in TextMesh Pro; concrete here so that a scene field typed TMP_Text can be given a label of its own.
	public class TMP_Text : MaskableGraphic {
		[UnityEngine.SerializeField] protected string m_text = "";

		public virtual string text {
			get { return m_text; }
			set { m_text = value; }
		}

		public float alpha {
			get { return color.a; }
			set { var c = color; c.a = value; color = c; }
		}
	}
}
