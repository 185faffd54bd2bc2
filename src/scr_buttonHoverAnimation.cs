/*
 * Swaps this object's local scale between two inspector values as a button's pointer enters and
 * leaves it, subscribing to the button's hover events once in Start.
 */
using UnityEngine;

public class scr_buttonHoverAnimation : MonoBehaviour {
    public scr_button button;
    [Space]
    public Vector3 idleScale = Vector3.one;
    public Vector3 hoverScale = Vector3.one;

    private Transform transform;

    private void Start(){
        this.transform = GetComponent<Transform>();

        // Falls back to the button on this same object; a button must be found before the handlers
        // are attached.
        if(this.button == null){
            this.button = GetComponent<scr_button>();
        }

        this.button.onHoverEnter += this.OnHoverEnter;
        this.button.onHoverLeave += this.OnHoverLeave;
    }

    private void OnHoverLeave(scr_button button){
        this.transform.localScale = this.idleScale;
    }

    private void OnHoverEnter(scr_button button){
        this.transform.localScale = this.hoverScale;
    }
}
