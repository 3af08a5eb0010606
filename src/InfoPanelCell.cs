/*
 * Defines a component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoPanelCell : MonoBehaviour {

}
