/*
 * Keeps one persistent billing bootstrapper that starts Unibiller once and records when it is
 * ready. Start registers the ready callback before the first Update calls Initialise, so the
 * handler is in place before initialisation begins.
 */
using UnityEngine;

public class UnibillInitializer : MonoBehaviour
{
    static UnibillInitializer instance;
    private bool initialized;
    private bool ready;

    public static bool IsReady()
    {
        if (instance != null && instance.ready)
            return true;
        return false;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            // Any later copy destroys its own GameObject, so only the first instance survives and
            // IsReady always reads that one.
            if (instance != this)
            {
                Destroy(this.gameObject);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        Unibiller.onBillerReady += onBillerReady;
    }

    void Update()
    {
        if (!initialized)
        {
            Debug.Log("BILLY INITIALIZING BILLER");
            Unibiller.Initialise();
            initialized = true;
        }
     
	}

    void onBillerReady(UnibillState state)
    {
        // Success with errors still counts as ready; any other state leaves IsReady false.
        if (state == UnibillState.SUCCESS || state == UnibillState.SUCCESS_WITH_ERRORS)
        {
            Debug.Log("BILLY READY state=" + state);
            this.ready = true;

            if (MainMenuViewController.Instance != null)
            {
                MainMenuViewController.Instance.RefreshPremiumUI();
            }
        }
        else
        {
            Debug.Log("BILLY NOT READY");
        }
    }
}
