/*
 * Binds an icon to one achievement slot of AchievementManager and, when chosen, sends a design
 * event and shows that achievement in ProfileViewController. Init copies the slot's tag, name,
 * description and sprite, and ChangeCurrentAchievement relies on the name and description set
 * there.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementIcon : MonoBehaviour
{

    public string achievementName;
    public string achievementTag;
    public string description;

    public void Init(int positionInManager) {
        AchievementManager manager = AchievementManager.Instance;

        achievementTag = manager.getAchievementTag(positionInManager);
        achievementName = manager.getAchievementName(positionInManager);
        description = manager.getAchievementDescription(positionInManager);
        // The sprite is read straight from the manager's array, so positionInManager must be a
        // valid index into AchivSprites.
        gameObject.GetComponent<Image>().sprite = manager.AchivSprites[positionInManager];
        // The first slot selects itself, so the profile view opens with achievement 0 already
        // shown.
        if (positionInManager == 0)
        {
            ChangeCurrentAchievement();
        }
    }
    public void ChangeCurrentAchievement()
    {
        string screen;
        
        if (Data.Instance.online)
        {
            screen = DesignEventsSender.instance.IN_GAME_ONLINE_MAP_SCREEN;
        }
        else
        {
            screen = DesignEventsSender.instance.IN_GAME_LOCAL_MAP_SCREEN;
        }
            
        // The online flag picks the screen, and the label is the lowercased name plus a suffix.
        // For example, "Conqueror" gives "conqueror_achievement_button".
        DesignEventsSender.instance.SendDesignEvent(screen, DesignEventsSender.instance.ACHIEVEMENTS_UNLOCKED_POPUP, achievementName.ToLower() + "_achievement_button", 0);
        
        ProfileViewController.Instance.showAchievement(gameObject, achievementName, description, gameObject.GetComponent<Image>().sprite);

    }
}
