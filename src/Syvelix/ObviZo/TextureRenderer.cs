/*
 * Renders a UI Text message through a camera into a new readable Texture2D. CreateTexture puts the
 * message into _message, renders _camera once and copies the pixels of _renderTexture into the
 * texture it returns.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo {
	/// <summary>
	/// Attach this component to a camera to render a message with some background.
	/// </summary>
	public class TextureRenderer : MonoBehaviour {
	    /// <summary>
	    /// The camera.
	    /// </summary>
	    public Camera _camera;
	    
	    /// <summary>
	    /// The render texture.
	    /// </summary>
	    public RenderTexture _renderTexture;
	    
	    /// <summary>
	    /// The message.
	    /// </summary>
	    public Text _message;
	    
	    /// <summary>
	    /// Sets the message and renders it into a texture.
	    /// </summary>
	    /// <param name="message">Message.</param>
	    public Texture2D CreateTexture(string message) {
	    	_message.text = message;
	    	
	        // Render draws the frame immediately, so the new text is in the output before the
	        // pixels are read. The camera's target is expected to be _renderTexture.
	        _camera.Render();
			RenderTexture oldRT = RenderTexture.active;
			// ReadPixels reads from the active render texture, so _renderTexture is made active
			// here and the previous one is restored afterwards.
			RenderTexture.active = _renderTexture;
			Texture2D result = new Texture2D(_renderTexture.width, _renderTexture.height, TextureFormat.ARGB32, false);
			result.ReadPixels( new Rect(0, 0, result.width, result.height), 0, 0);
			// Apply uploads the pixels that were read. Each call makes a new texture, and the
			// caller owns it.
			result.Apply();	
	        RenderTexture.active = oldRT;

	        return result;
	    } 	
	}
}
