/*
 * Forwards each click as TouchNotification; the game controller subscribes to it to play the back
 * sound.
 */
using UnityEngine;

public class BackButton : MonoBehaviour
{
    public System.Action TouchNotification;

    public UISprite _sprite;

    void Awake()
    {
    }

    public void OnClick()
    {
        TouchNotification();
    }
}
