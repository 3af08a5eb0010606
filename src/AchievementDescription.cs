/*
 * Fills an achievement panel's icon, name and description by looking up the given id in the
 * AchievementManager singleton.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementDescription : MonoBehaviour
{
	public Image icon;
	public Text name;
	public Text description;

	public void Init(int id)
	{
		AchievementManager manager = AchievementManager.Instance;

		icon.sprite = manager.getAchievementSprite(id);
		name.text = manager.getAchievementName(id);
		description.text = manager.getAchievementDescription(id);
	}
}
