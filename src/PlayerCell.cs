/*
 * Empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;
using System.Security.Cryptography;

public class PlayerCell : MonoBehaviour {
}
