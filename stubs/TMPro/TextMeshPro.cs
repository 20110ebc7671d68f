// Stand-in for TextMesh Pro's TMPro.TextMeshProUGUI (canvas label) and TMPro.TextMeshPro (world-space label).
namespace TMPro {
	public class TextMeshProUGUI : TMP_Text { }

	public class TextMeshPro : TMP_Text { }
}
