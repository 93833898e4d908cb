// Stands in for TextMesh Pro (namespace TMPro): the UI text component. Nothing is drawn.
namespace TMPro
{
	public class TextMeshProUGUI : UnityEngine.UI.Graphic
	{
		public string text;
	}
}
