/*
 * Bundles Unity's five pointer handler interfaces into one, so an implementer receives enter,
 * down, click, up and exit events together.
 */
using UnityEngine.EventSystems;

namespace uTools {
	public interface uIPointHandler : IPointerEnterHandler, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler, IPointerExitHandler {
		void OnPointerEnter(PointerEventData eventData);
		void OnPointerDown(PointerEventData eventData);
		void OnPointerClick(PointerEventData eventData);
		void OnPointerUp(PointerEventData eventData);
		void OnPointerExit(PointerEventData eventData);
	}
}
