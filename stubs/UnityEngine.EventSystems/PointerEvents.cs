// Stands in for Unity's UnityEngine.EventSystems module: the pointer handler interfaces and their
// event data. There is no input module; the host side calls the handlers itself.
namespace UnityEngine.EventSystems
{
	public class PointerEventData { }

	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }

	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }

	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
