/*
 * Defines an empty component type with no fields or logic of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelViewController : MonoBehaviour {
}
