/*
 * Exposes the comet's sprite so the comets controller can change its alpha.
 */
using UnityEngine;

public class ConnectDotsComet : MonoBehaviour
{
    public UISprite _commetSprite;

    public UISprite CommetSprite
    {
        get {return this._commetSprite;}
    }
}
