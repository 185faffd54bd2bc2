/*
 * Fetches the Canvas on this object at start and tests it for null.
 */
using UnityEngine;

using DG.Tweening;

public class scr_dropdownSortingHack : MonoBehaviour
{
	void Start () 
    {
        Canvas c = GetComponent<Canvas>();

        if (c != null)
        {
        }
	}
}
