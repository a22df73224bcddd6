/*
 * Moves one comet across the background in a loop. After a 5 s wait it picks a random straight
 * route from the top (y 1.5) to the bottom (y -1.5), ending on the opposite side of x = 0. It
 * travels that route over 20 s while its alpha bounces between 1 and 0, then resets and waits
 * again. Update drives these phases with two timers, and _routeGenerated makes GenerateRoute run
 * once per pass.
 */
using UnityEngine;

public class ConnectDotsBackgroundCometsController : MonoBehaviour
{
    public ConnectDotsComet _comet;

    /// <summary>
    /// _startTime and _duration are the wait and travel lengths in seconds; the matching _current
    /// fields add up Time.deltaTime toward them.
    /// </summary>
    private float _startTime = 5;
    private float _duration = 20;
    private float _currentStartTime = 0;
    private float _currentDurationTime = 0;
    private float _x1;
    private float _x2;
    private float _x3;
    private float _y1;
    private float _y2;
    private float _y3;
    private bool _routeGenerated = false;

    private System.Random _random = new System.Random();

    private bool _alphaUp = true;

    private float _currentAlpha = 1;

    private void Update()
    {
        if(_currentStartTime < _startTime)
        {
            _currentStartTime += Time.deltaTime;
        }
        else if (_currentDurationTime < _duration)// Time passed
        {
            if(!_routeGenerated)// Get a random 
            {
                GenerateRoute();
            }

            TransformAndChangeAlpha();

            _currentDurationTime += Time.deltaTime;
        }
        else
        {
            // Runs on the first frame after the travel time is used up.
            StartAgain();
        }
    }


    private void GenerateRoute ()
    {
        // x1 is in -4.0..4.0 in 0.1 steps; x2 lies on the other side of 0, in -4.0..-0.1 when x1
        // >= 0 and in 0.0..4.0 otherwise, so every route crosses the middle.
        _x1 = _random.Next(-40, 41) / 10f;
        _y1 = 1.5f;
        
        if(_x1 >= 0)
        {
            _x2 = _random.Next(-40, 0) / 10f;
        }
        else
        {
            _x2 = _random.Next(0, 41) / 10f;
        }

        _y2 = -1.5f;

        _routeGenerated = true;

        // Turns the comet so its local X axis points from the end point back toward the start
        // point.
        _comet.transform.rotation = Quaternion.FromToRotation(new Vector3(1, 0, 0), new Vector3(_x1 - _x2, _y1 - _y2, 0)); 
    }

    private void TransformAndChangeAlpha ()
    {
        if(_x2 > _x1)
        {
            // Both branches give the same linear interpolation from x1 to x2 over _duration.
            // Example: x1 2 and x2 -1.5 at 10 s of 20 give 2 - (3.5 / 20) * 10 = 0.25, and y is
            // 1.5 - (3 / 20) * 10 = 0.
            _x3 = _x1 + ((_x2 - _x1) / _duration) * _currentDurationTime;
        }
        else
        {
            _x3 = _x1 - ((_x1 - _x2) / _duration) * _currentDurationTime;
        }

        _y3 = _y1 - ((_y1 - _y2) / _duration) * _currentDurationTime;

        _comet.transform.position = new Vector3(_x3, _y3, 2.3f);

        // Alpha moves 0.025 per frame, so its speed depends on frame rate. Starting at 1 with
        // _alphaUp true, the first call flips direction and fades down, taking about 40 frames to
        // get from 1 to 0.
        if(_alphaUp && _currentAlpha >= 1)
        {
            _alphaUp = false;
        }
        else if(!_alphaUp && _currentAlpha <= 0)
        {
            _alphaUp = true;
        }

        if(_alphaUp)
        {
            _currentAlpha += 0.025f;
        }
        else
        {
            _currentAlpha -= 0.025f;
        }

        _comet.CommetSprite.color = new Color(_comet.CommetSprite.color.r, _comet.CommetSprite.color.g, _comet.CommetSprite.color.b, _currentAlpha);
    }

    /// <summary>
    /// Puts the comet back at the top centre with full alpha and zeroes both timers so Update waits
    /// again; clearing _routeGenerated makes the next pass pick a new route.
    /// </summary>
    private void StartAgain()
    {
        //Set things to start position
        _comet.transform.position = new Vector3(0, 1.5f, 2.3f);
        _comet.transform.Rotate(new Vector3(0, 0, 0));

        //Control things
        _currentStartTime = 0f;
        _currentDurationTime = 0f;
        _alphaUp = true;
        _comet.CommetSprite.color = new Color(_comet.CommetSprite.color.r, _comet.CommetSprite.color.g, _comet.CommetSprite.color.b, 1);
        _routeGenerated = false;
    }
}
