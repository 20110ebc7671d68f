// Stand-in for Unity's UnityEngine.UI.Image: a sprite with a colour and a fill amount.
namespace UnityEngine.UI {
	public class Image : MaskableGraphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite {
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount {
			get { return m_FillAmount; }
			set { m_FillAmount = value < 0f ? 0f : value > 1f ? 1f : value; }
		}
	}
}
