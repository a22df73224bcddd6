/*
 * Holds a level's dots in drawing order and its picture controller. Its Completed flag is set by
 * the game controller when the loop closes and cleared when the scene is activated again.
 */
using UnityEngine;

public class ConnectDotsLevel : MonoBehaviour
{
	public ConnectDotsDot[] _dots;
	public ConnectDotsImageController _connectDotsImageController;

	public bool _completed = false;

	public ConnectDotsDot[] Dots
	{
		get {return this._dots;}
	}
	
	public ConnectDotsImageController ConnectDotsImageController
	{
		get {return this._connectDotsImageController;}
	}
	
	public bool Completed
	{
		get {return this._completed;}
		set {this._completed = value;}
	}
}
