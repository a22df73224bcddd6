/*
 * Sets a sprite to normal, next or complete colors and can pulse its scale. Each color change goes
 * through SetColor, which first stops a running pulse and resets the scale to one; SetAlpha leaves
 * a pulse running.
 */
using UnityEngine;
using System.Collections;

public class ConnectDotsStarController : MonoBehaviour
{
    public UISprite _sprite;

    public Color _normalColor = new Color(1f, 1f, 1f, 1f);
    public Color _nextColor = new Color(1f, 0.9f, 0.3f, 1f);
    public Color _completeColor = new Color(1f, 0.8f, 0f, 1f);

    public float _pulseScale = 1.5f;
    public float _pulseTime = 0.4f;

    public void SetAlpha(float alpha)
    {
        Color color = _sprite.color;
        color.a = alpha;
        _sprite.color = color;
    }

    public void SetNormal()
    {
        SetColor(_normalColor);
    }

    public void SetNext()
    {
        SetColor(_nextColor);
    }

    public void SetCompleteWithPulse()
    {
        SetColor(_completeColor);
        StartCoroutine(Pulse());
    }

    public void SetCompleteWithoutPulse()
    {
        SetColor(_completeColor);
    }

    private void SetColor(Color color)
    {
        StopAllCoroutines();
        transform.localScale = Vector3.one;
        _sprite.color = color;
    }

    private IEnumerator Pulse()
    {
        float currentTime = 0;

        while (currentTime < _pulseTime)
        {
            // The scale rises linearly to _pulseScale at half of _pulseTime and falls back: with
            // 1.5 and 0.4, t = 0.1 gives 1 + 0.5 × (1 − |0.5 − 1|) = 1.25, and t = 0.2 gives 1.5.
            float scale = 1 + (_pulseScale - 1) * (1 - Mathf.Abs(2 * currentTime / _pulseTime - 1));
            transform.localScale = new Vector3(scale, scale, 1);

            currentTime += Time.deltaTime;

            yield return null;
        }

        transform.localScale = Vector3.one;
    }
}
