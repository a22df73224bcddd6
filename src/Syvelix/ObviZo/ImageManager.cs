/*
 * Creates ManagedImage copies for each configured image list and caps how many loaded sprites stay
 * in memory. A ManagedImage registers itself through AddFullImage after it loads. Once the budget
 * is full, one cached image is evicted, preferring those not close to rendering, and its sprite is
 * released. Every so many evictions, or on CleanUpImageMemory, unused assets are unloaded to
 * actually free the memory.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Syvelix.ObviZo
{
	public class ImageManager : MonoBehaviour {

		/**
		 * The Image Database is the source of truth for Images
		 */ 
		public ImageDatabase _imageDatabase;
		
		/**
		 * The base Image component
		 */ 
		public ManagedImage _portraitManagedImage;

		/** 
		 * Maximum budget for how many textures the
		 * manager should cache */ 
		public int _imageBudget = 12;

		// Manager collection
		private Dictionary<string, ManagedImage> fullImages;
		private int imagesRemoved = 0;
		/// <summary>
		/// Number of evictions before ImageDatabase.CleanUnusedImages runs automatically; Config
		/// can change it.
		/// </summary>
		private int imagesRemovedLimitToPurge = 12;

		/**
		 * Starting the manager
		 */ 
		void Start () {
			// The budget here only sizes the dictionary at first; AddFullImage compares against
			// the current _imageBudget.
			fullImages = new Dictionary<string, ManagedImage>( _imageBudget );
			imagesRemoved = 0;
		}

		public void Config( int imgBudget, int limitToPurge ) {
			_imageBudget = imgBudget;
			imagesRemovedLimitToPurge = limitToPurge;
		}

		public ManagedImage[] CreateStickers()
		{
			return CreateManagedImages( _imageDatabase.Stickers );
		}

		public ManagedImage[] CreateGogos()
		{
			return CreateManagedImages( _imageDatabase.Gogos );
		}

		public ManagedImage[] CreateGogoIcons()
		{
			return CreateManagedImages(_imageDatabase.GogoIcons);
		}
		
		/// <summary>
		/// Requires ImageDatabase.Init to have run, since otherwise the config arrays are null.
		/// Each result is a new clone of the prefab, linked back to this manager for later
		/// registration.
		/// </summary>
		private ManagedImage[] CreateManagedImages(ImageDatabase.ImageConfig[] imageConfigs)
		{
			ManagedImage[] managedImages = new ManagedImage[ imageConfigs.Length ];
			for(int i = 0; i < imageConfigs.Length; i++) {
				managedImages[i] = Instantiate( _portraitManagedImage ) as ManagedImage;
				managedImages[i].Config = imageConfigs[i];
				managedImages[i].ImageManagerRef = this;
			}
			
			return managedImages;
		}

		/**
		 * Add a managed image to the manager collection
		 */ 
		public void AddFullImage( ManagedImage img ) {
			
			Logger.Log( "ImageManager", "Adding Full Image " + img.ImageFileName );
			
			// Check if image is on the collection
			if( fullImages.ContainsKey( img.ImageFileName ) ) {
				Logger.Log( "ImageManager", "Image already exists at manager collection" );
				return;
			}
			
			// Check budget
			if( fullImages.Count >= _imageBudget )
			{
				Logger.Log( "ImageManager", "Manager budget reached" );
				RemoveOneFullImage();
			}
			
			fullImages[img.ImageFileName] = img;
		}

		/// <summary>
		/// Falls back to the first entry when every tracked image is close to rendering, and
		/// returns null only when none is tracked. Dictionary enumeration order is unspecified, so
		/// which candidate gets picked is not predictable.
		/// </summary>
		private ManagedImage RetrieveLowPriorityImage() {
			
			// Attempt to retrieve an image out of the current active scene
			foreach( KeyValuePair<string, ManagedImage> entry in fullImages )
			{
				// Check if managed image is out of the screen
				if( !entry.Value.IsCloseToRendering ) {
					return entry.Value;
				}
			}
			
			// Check if any image opts to be in the collection. This only happens
			// when it runs out of low priority images
			foreach( KeyValuePair<string, ManagedImage> entry in fullImages )
			{
				return entry.Value;
			}
			
			return null;
		}

		private void RemoveOneFullImage() {
			ManagedImage lowPriorityImage = RetrieveLowPriorityImage();
			
			if(lowPriorityImage == null) {
				Logger.Log( "ImageManager", "No image to remove" );
				return;
			}
			
			Logger.Log("ImageManager", "Removing image" );
			
			// Release the image sprite
			lowPriorityImage.ReleaseSprite();
			
			// Remove out of collection
			fullImages.Remove( lowPriorityImage.ImageFileName );
			imagesRemoved++;
			
			// With the default limit of 12, the twelfth eviction unloads unused assets and the
			// count restarts.
			if( imagesRemoved >= imagesRemovedLimitToPurge ) {
				Logger.Log( "ImageManager", "Limit to purge reached. Releasing images" );
				ImageDatabase.CleanUnusedImages();
				imagesRemoved = 0;
			}
		}

		/**
		 * Unload unused assets to free the memory of removed images
		 */ 
		public void CleanUpImageMemory() {
			// Skips the unload when nothing was evicted since the last purge.
			if(imagesRemoved > 0) {
				Logger.Log( "ImageManager", "Manually cleaning up removed images" );
				ImageDatabase.CleanUnusedImages();
				imagesRemoved = 0;
			}
			else {
				Logger.Log( "ImageManager", "No images to clean up" );
			}
		}
	}	
}
