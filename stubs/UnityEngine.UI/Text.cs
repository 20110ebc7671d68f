// Stand-in for Unity's UnityEngine.UI.Text: a legacy UI label.
namespace UnityEngine.UI {
	public class Text : MaskableGraphic {
		[SerializeField] string m_Text = "";

		public virtual string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
