/*
 * Declares carrier billing operations keyed by user ID; each returns a string, and three also
 * report a success code through an out int.
 */
using UnityEngine;

public interface ICarrierBillingPersonal 
{
    string initialize (string userId);
    string getAni();
    string suscribePersonal (string userId, out int success);
    string checkPinPersonal(string userId, string pin, out int success);
    string discardPinPersonal(string userId, string pin, out int success);
}
