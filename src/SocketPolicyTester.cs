/*
 * Prefetches a socket policy from a fixed host and port inside a coroutine, recording whether it
 * arrived and when the attempt finished. Update accumulates frame time into elapsedTime, which the
 * coroutine's wait loop reads, and logs one completion message once finished is set.
 * hasFetchedPolicy reports that the attempt ended, not whether it succeeded.
 */
using UnityEngine;
using System.Collections;
using System.Net;
using System.Net.Sockets;

public class SocketPolicyTester : MonoBehaviour
{
    public const string POLICY_HOST = "policy-host.example";
    public const int PORT = 65432;
    public const int TIMEOUT = 2000;

    private bool finished;
    private bool displayed;
    private bool policyFetched;
    private float elapsedTime;

    /// <summary>
    /// Searches the loaded scene on every access and yields null when no such component exists.
    /// </summary>
    public static SocketPolicyTester Instance
    {
        get
        {
            return FindObjectOfType(typeof(SocketPolicyTester)) as SocketPolicyTester;
        }
    }

    public void Start()
    {
    }

    public void Update()
    {
        elapsedTime += Time.deltaTime;

        // The displayed flag makes the completion message print only once.
        if (finished && !displayed)
        {
            Debug.Log("-- SocketPolicyTester ended --");
            displayed = true;
        }
    }

    public bool hasFetchedPolicy()
    {
        bool sendActionEventFB = true; //var booleana para quitar codigo comentado
        // The local is always true, so the result equals finished, even when no policy arrived.
        return sendActionEventFB && finished==true;
    }

    private IEnumerator fetchPolicy()
    {
        IPHostEntry host = Dns.GetHostEntry(POLICY_HOST);
        // Only the first resolved address is used.
        string ip = host.AddressList[0].ToString();
        Debug.Log("Prefetch policy from IP: " + ip);

        policyFetched = Security.PrefetchSocketPolicy(ip, PORT, TIMEOUT);

        // elapsedTime is in seconds since this component began updating, so the 2 here is measured
        // from then, not from the start of the fetch.
        while (!policyFetched && elapsedTime < 2)
        {
            // Wait until the policy is fetched or timeout
            yield return null;
        }
        if (policyFetched)
        {
            Debug.Log("Policy received :-) ");
        }
        else
        {
            Debug.Log("Policy not received! :-(");
        }
        finished = true;
    }
}
