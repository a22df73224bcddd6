/*
 * Twinkles background stars. Every second Update starts a PulseStar coroutine on a randomly chosen
 * star. Each pulse raises that star's alpha from 0 to 1 over 1.5 s and lowers it back over the
 * next 1.5 s. Pulses run independently, so about three can be active at once.
 */
using UnityEngine;
using System.Collections;

public class ConnectDotsBackgroundStarsController : MonoBehaviour
{
    public UISprite[] _stars;

    private float _currentTime;
    private float _time = 1;

    private System.Random random = new System.Random();

    private void Update()
    {
        if(_currentTime < _time)
        {
            _currentTime += Time.deltaTime;
        }
        else
        {
            StartCoroutine(PulseStar());

            _currentTime = 0;
        }
    }

    private IEnumerator PulseStar ()
    {
        // The upper bound of Next is exclusive, so any star can be chosen; _stars needs at least
        // one entry.
        UISprite star = _stars[random.Next(0, _stars.Length)];

        float currentTime = 0;
        float time = 1.5f;

        while(currentTime <= time * 2)
        {
            if(currentTime <= time)
            {
                star.color = new Color (star.color.r, star.color.g, star.color.b, currentTime / time);

                currentTime += Time.deltaTime;

                yield return null;
            }
            else
            {
                // The second half mirrors the first: at currentTime 2.25 alpha is (1.5 - 0.75) /
                // 1.5 = 0.5. The loop ends on the last value written, which is near 0 but not set
                // to exactly 0.
                star.color = new Color (star.color.r, star.color.g, star.color.b, (time - (currentTime - time)) / time);

                currentTime += Time.deltaTime;

                yield return null;
            }
        }
    }
}
