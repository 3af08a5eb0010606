/*
 * Maps a colour id from 0 to 5 to a fixed base colour, a darker companion colour, a hex string and
 * a localized name; any other id falls back to white, or to "COLOR_ERROR" for the name.
 */
using UnityEngine;

public class ColorManager : MonoBehaviour {

	public static Color getColor(int colorId){

		switch (colorId) {
		    case 0:
		       return new Color(0.81f, 0.34f, 0.46f);
		
		    case 1:
		       return new Color(0.54f, 0.63f, 0.33f);
		
		case 2:
			return new Color(0.33f, 0.4f, 0.8f);
		
		case 3:
			return new Color(0.81f, 0.69f, 0.20f);
			
		case 4:
			return new Color(0.53f, 0.38f, 0.63f);
			
		case 5:
			return new Color(0.35f, 0.63f, 0.54f);
		
		    default: return Color.white;
		}
	}


	public static Color GetDarkenColor(int colorId){
		
		switch (colorId) {
		
		case 0: 
			return new Color (0.509f, 0.305f, 0.352f);
		
		case 1:
			return new Color (0.396f, 0.423f, 0.301f);
			
		case 2:
			return new Color (0.313f, 0.329f, 0.486f);
			
		case 3:
			return new Color (0.509f, 0.415f, 0.243f);
		case 4:
			return new Color (0.396f, 0.321f, 0.423f);
		
		case 5:
			return new Color (0.317f, 0.423f, 0.392f);
		
		default: return Color.white;
		}
		
	}

	/// <summary>
	/// Goes through Color32, which scales each 0–1 channel to a byte, then prints each byte as two
	/// uppercase hex digits; an unknown id gives white and so "#FFFFFF".
	/// </summary>
	public static string getHexColor(int colorId){

		Color32 aux = (Color32) getColor(colorId);
		return "#" + aux.r.ToString("X2") + aux.g.ToString("X2") + aux.b.ToString("X2");
	} 

	/// <summary>
	/// Known ids go through Localization.Instance; the fallback string is returned unlocalized.
	/// </summary>
	public static string getName(int colorId){

		switch (colorId) {
		case 0: return Localization.Instance.Localize ("Red");
		case 1: return Localization.Instance.Localize ("Green");
		case 2: return Localization.Instance.Localize ("Blue");
		case 3: return Localization.Instance.Localize ("Yellow");
		case 4: return Localization.Instance.Localize ("Purple");
		case 5: return Localization.Instance.Localize ("Cyan");
		default: return "COLOR_ERROR";
		}
	}
}
