/*
 * Shows a level's finished picture as two stacked textures that swap on press. Pressing fades
 * Image02 in and Image01 out, and releasing fades back. Both start transparent; the game
 * controller fades Image01 in and then calls Play. Play simulates one press and release and only
 * then sets canClick, enabling real presses.
 */
using UnityEngine;
using System.Collections;

public class ConnectDotsImageController : MonoBehaviour
{
    public UITexture _image01Sprite;
    public UITexture _image02Sprite;

    public string _soundName;
    private bool canClick;

    public float _fadeTime = 0.1f;
    public float _fadeInTime = 2f;

    public UITexture Image01Sprite
    {
        get { return this._image01Sprite; }
    }

    public UITexture Image02Sprite
    {
        get { return this._image02Sprite; }
    }

    void Start()
    {
        _image01Sprite.color = new Color (1, 1, 1, 0);
        _image02Sprite.color = new Color (1, 1, 1, 0);
    }

    void OnPress(bool isPressed)
    {
        Click (isPressed, false);
    }

    private void Click (bool isPressed, bool fakeClick)
    {
        // A real press stops any fade still running so two fades do not write the same textures;
        // the simulated presses skip this.
        if (canClick && !fakeClick)
        {
            StopAllCoroutines ();
        }
       
        if (canClick || fakeClick)
        {
            if (isPressed) 
            {
                if (AudioManager.Instance != null) {
                    AudioManager.Instance.Play (_soundName, false);
                }

                StartCoroutine (Fade (_image02Sprite, _image01Sprite, false));
            } 
            else 
            {
                StartCoroutine (Fade (_image01Sprite, _image02Sprite, false));
            }
        }
    }

    public void Play()
    {
        StartCoroutine(FakeClick());
    }

    IEnumerator FakeClick ()
    {
        float currentTime = 0;
        
        // Waits 0.5 s, presses, holds 0.4 s, then releases; with the default 0.1 s _fadeTime each
        // fade ends within its gap.
        while(currentTime < 0.5f)
        {
            currentTime += Time.deltaTime;
            
            yield return null;
        }
        
        Click (true, true);

        currentTime = 0;

        while(currentTime < 0.4f)
        {
            currentTime += Time.deltaTime;
            
            yield return null;
        }

        Click (false, true);

        canClick = true;
    }

    IEnumerator Fade (UITexture panelShow, UITexture panelHide, bool wait)
    {
        float currentTime = 0;

        // wait adds a 0.4 s delay before fading.
        if (wait) 
        {
            while (currentTime < 0.4f) {
                currentTime += Time.deltaTime;

                yield return null;
            }
        }

        currentTime = 0;
        
        while(currentTime < _fadeTime)
        {
            // The incoming texture starts at alpha 0.8 and the outgoing one at 0.9, and both move
            // by the elapsed fraction before being set to exactly 1 and 0. Example: halfway
            // through, the outgoing alpha is 0.9 - 0.5 = 0.4.
            panelShow.color = new Color (1, 1, 1, 0.8f + (currentTime / _fadeTime));
            panelHide.color = new Color (1, 1, 1, 0.9f - (currentTime / _fadeTime));
            
            currentTime += Time.deltaTime;
            
            yield return null;
        }

        panelShow.color = new Color (1, 1, 1, 1);
        panelHide.color = new Color (1, 1, 1, 0);
    }
}
