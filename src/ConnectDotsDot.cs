/*
 * Holds the sound the game controller plays when the line leaves this dot.
 */
using UnityEngine;

public class ConnectDotsDot : MonoBehaviour
{
    public string _soundName;

    public string SoundName
    {
        get {return this._soundName;}
    }
}
