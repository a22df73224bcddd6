/*
 * A UI image whose sprite is loaded on demand and released under memory pressure. It shows a
 * placeholder until FetchSprite gets the real sprite through the ImageDatabase queue. It then
 * registers with the ImageManager, which may later call ReleaseSprite to restore the placeholder.
 * Listeners hear of both changes. Config and ImageManagerRef must be set before fetching.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Syvelix.ObviZo
{
	public class ManagedImage : MonoBehaviour {

		public Sprite _unloadedImage;		// Image to be used when the actual image is unloaded
		private Image image;
		private ImageDatabase.ImageConfig config;
		private ImageManager imageManager;

		/// <summary>
		/// Set from outside; ImageManager evicts images with this false before any others.
		/// </summary>
		private bool isCloseToRendering;

		private List<IManagedImageListener> listeners = new List<IManagedImageListener>();

		public Image TheImage { get { return image; } }

		public ImageDatabase.ImageConfig Config
		{
			get 
			{ 
				return config; 
			}
			set 
			{ 
				config = value; 
			}
		}

		public string ImageFileName { get { return config.file; } }

		/**
		 * Whether the image is close to being rendered
		 */
		public bool IsCloseToRendering { 
			get { 
				return isCloseToRendering; 
			} 
			set {
				isCloseToRendering = value;
			} 
		
		}

		public ImageManager ImageManagerRef { set { imageManager = value; } }

		/**
		 * Returns if this instance points to a portrait image
		 */
		public bool IsPortrait { get { return config.isPortrait; } }

		/**
		 * Subscribe a listener to the ManagedImage events
		 * Events:
		 * 	OnImageFetch, called when the image is loaded
		 * 	OnImageRelease, called when the image is released
		 */
		public void AddListener( IManagedImageListener listener )
		{
			// Null listeners are ignored, and the same listener added twice is notified twice.
			if( listener != null )
				listeners.Add( listener );
		}

		void Awake () {
			image = GetComponent<Image>();
			image.sprite = _unloadedImage;
		}
		
		/**
		 * Fetch the image through the image database load queue
		 */
		public void FetchSprite()
		{
			StartCoroutine( AsyncFetchSprite() );
		}

		IEnumerator AsyncFetchSprite()
		{
			Logger.Log( "ManagedImage", "Fetching image " + ImageFileName );

			ImageDatabase.AddToLoadQueue( ImageFileName );

			Sprite loadedSprite;
			
			// Polls every 0.1 s until the database hands over a sprite for this file name.
			do {
				yield return new WaitForSeconds(0.1f);
				loadedSprite = ImageDatabase.ExtractLoadedImage( ImageFileName );
			} while(loadedSprite == null);

			image.sprite = loadedSprite;

			if( image.sprite == null ) {
				Logger.Log( "ManagedImage", "Failed to load image " + ImageFileName );
			}

			// Add image on memory manager
			imageManager.AddFullImage( this );
			
			listeners.ForEach( delegate (IManagedImageListener listener) {
				listener.OnImageFetch( this );		
			});
		}

		/**
		 * Release the image sprite in this instance
		 */
		public void ReleaseSprite()
		{
			Logger.Log( "ManagedImage", "Releasing image " + ImageFileName );
			// Only the reference is dropped here; the memory is freed later, when ImageManager
			// triggers unused-asset cleanup.
			image.sprite = _unloadedImage;

			listeners.ForEach( delegate (IManagedImageListener listener) {
				listener.OnImageRelease( this );		
			});
		}
	}

}
