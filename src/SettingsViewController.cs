/*
 * Holds only four static string keys for settings options; the class has no methods.
 */
using UnityEngine;
using UnityEngine.UI;
public class SettingsViewController : MonoBehaviour {

	public static string DICE_DECK_OPTION = "DiceDeckOption";
	public static string ANIMATED_DICE_OPTION= "AnimatedDiceOption";
	public static string MUSIC_OPTION = "MusicOption";
	public static string ARMY_GRAPHICS_OPTION = "AnimatedGraphicsOption";
	


}
