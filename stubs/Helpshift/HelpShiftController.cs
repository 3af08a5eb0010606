// Stand-in for the Helpshift SDK's HelpShiftController: only the member the game calls. The FAQ is
// opened as a web page.
using UnityEngine;

/// <summary>
/// Opens the help FAQ.
/// </summary>
public class HelpShiftController : MonoBehaviour
{
	public string faqUrl = "https://support.example/faq";

	public void onShowFAQsClick()
	{
		Application.OpenURL(faqUrl);
	}
}
