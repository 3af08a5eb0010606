/*
 * Hides the country names when this collider is clicked, unless the mouse pointer is over a UI
 * element.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CountryNameLayerTouch : MonoBehaviour
{
    void OnMouseDown()
    {
        if (!EventSystem.current.IsPointerOverGameObject(-1))
        {
            GameViewController.Instance.HideCountryNames();
        }
    }
}
