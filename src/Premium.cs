/*
 * Decides whether the player has premium access from flags and expiry timestamps kept in
 * PlayerPrefs, and syncs them with the role list and expiry date the server reports. HasPremium
 * checks the permanent flags first and falls back to HasSubscription. UpdatePremium rewrites the
 * subscription keys and may send a later local expiry back to the server. Expiry dates are stored
 * as Unix timestamp strings and converted with DateHelper.
 */
using UnityEngine;

using com.shephertz.app42.gaming.multiplayer.client;
using com.shephertz.app42.gaming.multiplayer.client.command;
using com.shephertz.app42.gaming.multiplayer.client.events;
using com.shephertz.app42.gaming.multiplayer.client.listener;
using com.shephertz.app42.gaming.multiplayer.client.transformer;

using com.shephertz.app42.paas.sdk.csharp;
using com.shephertz.app42.paas.sdk.csharp.user;
using com.shephertz.app42.paas.sdk.csharp.userProfile;
using System;

public class Premium : MonoBehaviour
{
    /// <summary>
    /// These are key names in PlayerPrefs. S_FLAG and OLD_PREMIUM_FLAG also match role names in the
    /// server's role list.
    /// </summary>
    public static string PREMIUM_FLAG = "Pr";
    public static string OLD_PREMIUM_FLAG = "Old_TEG_Premium-User-Android";
    public static string EXPIRATION_DATE = "Exp";
    public static string S_FLAG = "S";
    public static string S_EXPIRATION_DATE = "S_Exp";


    public static bool HasPremium()
    {
        bool result = false;

        // A flag counts only when it is stored as exactly 1.
        if ((PlayerPrefs.HasKey(PREMIUM_FLAG) && PlayerPrefs.GetInt(PREMIUM_FLAG) == 1) ||
            (PlayerPrefs.HasKey(OLD_PREMIUM_FLAG) && PlayerPrefs.GetInt(OLD_PREMIUM_FLAG) == 1) )
        {
            result = true;
        }
        else
        {
            result =  HasSubscription();
        }

        return result;
    }

    public static bool HasSubscription()
    {
        bool result = false;
    
        // S_FLAG marks a subscription paid another way. It counts as active when no expiry is
        // stored or the stored one can't be parsed; otherwise it is active only while the expiry
        // is later than DateTime.UtcNow.
        if (PlayerPrefs.HasKey(S_FLAG)){
            
            if (PlayerPrefs.HasKey(S_EXPIRATION_DATE)){
                    
                double expirationDateInUnixtTimeStamp;
                
                if (!double.TryParse(PlayerPrefs.GetString(S_EXPIRATION_DATE), out expirationDateInUnixtTimeStamp)){
                    
                    result = true;
                    
                }else{
                    
                    DateTime expirationDate = DateHelper.UnixTimeStampToDateTime(expirationDateInUnixtTimeStamp);
                    
                    result = expirationDate.CompareTo(DateTime.UtcNow) > 0;
                    
                }
                
            }else{
                
                result = true;
                
            }
            
        }else if (PlayerPrefs.HasKey(EXPIRATION_DATE)){
            
            // Without S_FLAG, the EXPIRATION_DATE key decides, and here an unparsable value means
            // inactive. With neither key the result stays false.
            double expirationDateInUnixtTimeStamp;
            
            if (!double.TryParse(PlayerPrefs.GetString(EXPIRATION_DATE), out expirationDateInUnixtTimeStamp)){
                
            result = false;
                
            }else{
                
                DateTime expirationDate = DateHelper.UnixTimeStampToDateTime(expirationDateInUnixtTimeStamp);
                
                result = expirationDate.CompareTo(DateTime.UtcNow) > 0;
            }
            
        }
        
        return result;
    }

    /// <summary>
    /// Removes the old premium flag and both S keys; PREMIUM_FLAG and EXPIRATION_DATE are left in
    /// place.
    /// </summary>
    public static void CleanSubscriptionAndPremiumFlags()
    {
        PlayerPrefs.DeleteKey(Premium.OLD_PREMIUM_FLAG);
        PlayerPrefs.DeleteKey(Premium.S_FLAG);
        PlayerPrefs.DeleteKey(Premium.S_EXPIRATION_DATE);
    }

    public static void UpdatePremium(User user, DateTime serverExpirationDate, string message, JDSManager mg)
    {
        string roles = string.Empty;

        // Builds a comma-separated role list for the log line only.
        foreach (string role in user.roleList)
        {
            roles = roles + role + ", ";
        }

        Debug.Log("Server message=" + message + " expirationDate=" + serverExpirationDate.ToString() + " roles=" + roles);

        // Actualización de la fecha de expiración de la suscripción por el servidor
        if (PlayerPrefs.HasKey(EXPIRATION_DATE) && PlayerPrefs.HasKey("PurchaseDate"))
        {
            DateTime expirationDate = DateHelper.UnixTimeStampToDateTime(double.Parse(PlayerPrefs.GetString(EXPIRATION_DATE)));

            // The stored purchase is resent only when the local expiry is later than the server's;
            // an equal or earlier local date leaves the server alone.
            if (expirationDate > serverExpirationDate)
            {
                DateTime purChaseDate = DateHelper.UnixTimeStampToDateTime(double.Parse(PlayerPrefs.GetString("PurchaseDate")));

                // Both the stored subscription id and token are needed; without them the update is
                // only logged.
                if (PlayerPrefs.HasKey("SubscriptionId") && PlayerPrefs.HasKey("Token"))
                {
                    Debug.Log("Update server subscription");
                    mg.Suscribe("GooglePlay", purChaseDate, true, expirationDate, PlayerPrefs.GetString("PlayerID"), "com.bradavio.warstrategy", PlayerPrefs.GetString("SubscriptionId"), PlayerPrefs.GetString("Token"), PurchaseResultCallback);
                }
                else
                {
                    Debug.Log("Cannot update server subscription (no token or subscription id)");
                }
            }
        }

        // Actualización subscripción otros pagos
        if (user.roleList.Contains(Premium.S_FLAG))
        {
            // The S role in the server's list sets S_FLAG, and its absence removes both S keys,
            // which ends that subscription locally.
            Debug.Log("Update local subscription (other payment method)");
            PlayerPrefs.SetInt(Premium.S_FLAG, 1);

            // Actualiza la fecha de expiración de la suscripción
            if (serverExpirationDate > DateTime.MinValue)
            {
                // Only a server date later than DateTime.MinValue is stored; otherwise any S
                // expiry already saved stays as it was.
                PlayerPrefs.SetString(Premium.S_EXPIRATION_DATE, DateHelper.DateTimeToUnixTimestamp(serverExpirationDate).ToString());
            }
        }
        else
        {
            PlayerPrefs.DeleteKey(Premium.S_FLAG);
            PlayerPrefs.DeleteKey(Premium.S_EXPIRATION_DATE);
        }

        // Actualización Premium compra retrocompatible
        bool hasOldPremium = false;
        // Old premium is only ever granted here, never revoked, so a missing role keeps a flag
        // that was stored before.
        hasOldPremium = user.roleList.Contains(Premium.OLD_PREMIUM_FLAG);
        
        if (hasOldPremium)
        {
            Debug.Log("Update local premium");
            PlayerPrefs.SetInt(Premium.OLD_PREMIUM_FLAG, 1);
        }
    }

    /// <summary>
    /// Logs the server's reply to the resend; the reply doesn't change any local key.
    /// </summary>
    static void PurchaseResultCallback(string message)
    {
        Debug.Log("Premium: update server premium callback message=" + message);
    }
}
