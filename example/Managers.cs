using System.Collections.Generic;
using UnityEngine;

namespace Example
{
	/// <summary>
	/// The managers that the first scene holds and keeps across loads. Menu holds its own copies of the
	/// tagged ones (MainMenuViewController leaves one of each tag); a scene started directly gets the
	/// whole set, as it would when opened on its own.
	/// </summary>
	public static class Managers
	{
		public const int SPLASH = 0, MENU = 1, GAME_OPTIONS = 2, ONLINE_OPTIONS = 3, MAP = 4, PROFILE = 5;

		static readonly string[] sfx = { "error", "snd_click", "snd_gana", "snd_pierde", "snd_jugar", "snd_reagrupar" };

		/// <summary>The objects found by tag: SoundCamera, SoundManager, AchievementManager, Analytics.</summary>
		public static void Tagged()
		{
			GameObject cam = Kit.Obj("SoundCamera");
			cam.tag = "SoundCamera";
			Kit.Add<DontDestroyOnLoad>(cam);

			AudioManager audio = Kit.New<AudioManager>("AudioManager");
			audio.gameObject.tag = "SoundManager";
			audio.sfxList = new List<Audio>();
			foreach (string name in sfx)
				audio.sfxList.Add(new Audio(name, Resources.Load<AudioClip>("Audio/" + name), new List<int> { MAP }, new AudioOptions(1, false, false)));
			audio.bgmList = new List<Audio>();
			audio.bgmList.Add(new Audio("game_music", Resources.Load<AudioClip>("Audio/game_music"),
				new List<int> { SPLASH, MENU, GAME_OPTIONS, ONLINE_OPTIONS, MAP, PROFILE }, new AudioOptions(1, true, true)));

			AchievementManager achievements = Kit.New<AchievementManager>("AchievementManager");
			achievements.gameObject.tag = "AchievementManager";
			achievements.AchivTags = new List<string>();
			achievements.AchivSprites = new List<Sprite>();
			for (int i = 0; i < 30; i++)
			{
				achievements.AchivTags.Add("achievement" + i);
				achievements.AchivSprites.Add(Resources.Load<Sprite>("Achievements/achievement" + i));
			}

			AnalyticsManager analytics = Kit.New<AnalyticsManager>("AnalyticsManager");
			analytics.gameObject.tag = "Analytics";
		}

		/// <summary>The untagged ones, each keeping itself (or being kept) across loads.</summary>
		public static void Others()
		{
			Kit.New<FocusController>("FocusController");
			Kit.New<EffectManager>("EffectManager");
			Kit.New<DesignEventsSender>("DesignEventsSender");
			Kit.New<UnibillInitializer>("UnibillInitializer");
			Kit.New<PublicityController>("PublicityController");
			Localization localization = Kit.New<Localization>("Localization");
			Kit.Add<DontDestroyOnLoad>(localization.gameObject);
		}

		public static bool Present()
		{
			return Object.FindObjectOfType<FocusController>() != null;
		}

		/// <summary>For a scene opened directly: the whole set when no earlier scene left it.</summary>
		public static void IfAbsent()
		{
			if (Present())
				return;
			Tagged();
			Others();
		}
	}
}
