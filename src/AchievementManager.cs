/*
 * Grants achievements and looks up each one's tag, sprite and localized texts by integer id, which
 * indexes the two inspector lists and is appended to localization keys. Granting goes through a
 * new JDSManager and needs a stored PlayerID preference.
 */
using System.Collections.Generic;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    public List<string> AchivTags;
    public List<Sprite> AchivSprites;
    public static AchievementManager Instance
    {
        get
        {
            return FindObjectOfType(typeof(AchievementManager)) as AchievementManager;
        }
    }
    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }
    public void setAchievement(int id, Player player)
    {
        // Without a stored PlayerID the call returns silently.
        if (PlayerPrefs.HasKey("PlayerID"))
        {
            Debug.Log("GIVE ACHIEVEMENT " + "id=" + id + " name=" + getAchievementName(id));
            JDSManager jds = new JDSManager();
            jds.GiveAchievement(id, player);
        }
    }
    public string getAchievementTag(int id)
    {
        return AchivTags[id];
    }
    public Sprite getAchievementSprite(int id)
    {
        return AchivSprites[id];
    }
    public string getAchievementName(int id)
    {
        // Id 3 reads the key AchivName3.
        return Localization.Instance.Localize("AchivName" + id);
    }
    public string getAchievementDescription(int id)
    {
        return Localization.Instance.Localize("AchivDesc" + id);
    }
}
