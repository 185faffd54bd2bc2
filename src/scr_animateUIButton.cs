/*
 * Enlarges a UI element while the pointer is over it and restores startScale when the pointer
 * leaves. A zero startScale, which the constructor sets, is replaced in Start by the element's own
 * scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class scr_animateUIButton : MonoBehaviour, IPointerExitHandler, IPointerEnterHandler {

	private RectTransform rectTransform;

	public Vector3 startScale;

	public scr_animateUIButton() {
		startScale = Vector3.zero;
	}

	void Start () {
		rectTransform = GetComponent<RectTransform> ();

		if (startScale == Vector3.zero) {
			startScale = rectTransform.localScale;
		}
	}

	public void OnPointerExit(PointerEventData eventData) {
		rectTransform.localScale = startScale;
	}

	public void OnPointerEnter(PointerEventData eventData) {
		// Adds a tenth of the current scale, so 1 becomes 1.1. A second enter without an exit in
		// between gives 1 + 1.1 × 0.1 = 1.11.
		rectTransform.localScale = startScale + rectTransform.localScale * 0.1f; 
	}
}
