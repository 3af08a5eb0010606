/*
 * Keeps a persistent stack of focusable objects and, when Escape (the Android back button) is
 * released, closes the most recently pushed one; pushes and removals are left to callers.
 */
using UnityEngine;
using System.Collections.Generic;

public class FocusController : MonoBehaviour {

    private static FocusController instance;

    private List<IFocusable> stack = new List<IFocusable>();

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        instance = this;
    }

    public static FocusController Instance
    {
        get {return instance;}
    }


    public void Push(IFocusable focusObj)
    {
        stack.Add(focusObj);
    }

    public void Remove(IFocusable focusObj)
    {
        stack.Remove(focusObj);
    }

    void Update()
    {
        //Android back button
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            if (stack.Count > 0)
            {
                // The entry is not popped here; only Remove takes it off the stack.
                stack[stack.Count - 1].Close();
            }
            return;
        }
    }
}
