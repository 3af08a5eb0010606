/*
 * Loads saved music and effects volumes into two sliders and the audio manager, starts background
 * music, and picks the analytics screen and popup names for the current scene. The two Change
 * methods persist each slider's value to PlayerPrefs and apply it to the audio manager.
 * SendDesignEventVolume reports the chosen slider's value with the names picked in Start, so Start
 * must run before it.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeManager : MonoBehaviour {
	public Slider BgSlider;
	public Slider EffectsSlider;
	private string screen;
	private string popUp;

	void Start () {
		// Each volume defaults to 1 when no value has been saved under its key.
		BgSlider.value = PlayerPrefs.GetFloat ("BGVolume", 1);
		EffectsSlider.value = PlayerPrefs.GetFloat ("EffectsVolume", 1);
		AudioManager.instance.bgmVolume = BgSlider.value;
		AudioManager.instance.sfxVolume = EffectsSlider.value;
		AudioManager.instance.PlayBgm ("game_music");
		// The Menu scene uses the main menu screen; any other scene uses the options popup with
		// the online or local map screen.
		if (Application.loadedLevelName == "Menu") {
			screen = DesignEventsSender.instance.MAIN_MENU_SCREEN;
			popUp = DesignEventsSender.instance.SOUND_POPUP;
		} else {
			popUp = DesignEventsSender.instance.OPTIONS_POPUP;
			if(Data.Instance.online){
				screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
			}else{
				screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
			}
		}
	}

	public void SendDesignEventVolume(bool isMusic)
	{
		if(isMusic){
			DesignEventsSender.instance.SendDesignEvent (screen, popUp, DesignEventsSender.instance.MUSIC_SLIDER,BgSlider.value);
		}
		else{
			DesignEventsSender.instance.SendDesignEvent (screen,popUp, DesignEventsSender.instance.EFFECT_SLIDER, EffectsSlider.value);
		}
	}

	public void ChangeBGVolume()
	{
		PlayerPrefs.SetFloat ("BGVolume", BgSlider.value);
		AudioManager.instance.bgmVolume = BgSlider.value;
	}

	public void ChangeEffectsVolume()
	{
		PlayerPrefs.SetFloat ("EffectsVolume", EffectsSlider.value);
		AudioManager.instance.sfxVolume = EffectsSlider.value;
	}
}
