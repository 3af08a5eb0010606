/*
 * Builds the profile scene after the managers step. A canvas gets the profile controller with its
 * image and grid, an achievement-icon template holding an Image, an AchievementIcon and a Selected
 * child, and the alert panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>Profile: ProfileViewController, its 30-icon grid (AchievementIcon prefab with an Image) and the selected achievement.</summary>
	public static class ProfileScene
	{
		public static void Build()
		{
			Managers.IfAbsent();
			GameObject canvas = Kit.Obj("Canvas");
			ProfileViewController profile = Kit.New<ProfileViewController>("ProfileViewController", canvas);
			GameObject p = profile.gameObject;
			profile.profileImg = Kit.New<Image>("ProfileImg", p);
			profile.grid = Kit.Obj("Grid", p);

			GameObject icon = Kit.Prefab("AchievementIcon");
			Kit.Add<Image>(icon);
			Kit.Add<AchievementIcon>(icon);
			Kit.Obj("Selected", icon, false);
			profile.achievementIconPrefab = icon;

			Alerts.Build(canvas);
		}
	}
}
