/*
 * Gathers actions and runs them in the order added when the object receives an OnClick message;
 * with none added, nothing happens.
 */
using UnityEngine;

public class Clickable : MonoBehaviour
{
    private System.Action onClick;

    public void AddMethodToCallOnClick(System.Action method)
    {
        onClick += method;
    }

    public void RemoveMethodToCallOnClick(System.Action method)
    {
        onClick -= method;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick();
        }
    }
}
