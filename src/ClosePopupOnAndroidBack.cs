using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ClosePopupOnAndroidBack : MonoBehaviour {
	private Button backgroundButton;

	// Use this for initialization
	void Start () {
		backgroundButton = GetComponent<Button>();		
	}
	
	// Update is called once per frame
	void Update () {
		// Escape, which Android reports for the back button, becomes a pointer click on this
		// object, as if it were tapped.
		if(Input.GetKeyDown(KeyCode.Escape)) {
			Debug.Log ("Close!");

			PointerEventData pointer = new PointerEventData(EventSystem.current);

			ExecuteEvents.Execute(gameObject, pointer, ExecuteEvents.pointerClickHandler);
		}
	}
}
