/*
 * Declares a contract for objects that can be closed through a single method.
 */
using UnityEngine;

public interface IFocusable {
    
    void Close();

}
