/*
 * Parses three JSON image lists into ImageConfig arrays and runs a single background loader that
 * turns queued file names into sprites. Init must be called first: it fills Stickers, Gogos and
 * GogoIcons and starts the loader coroutine. Requests flow in through AddToLoadQueue and out
 * through ExtractLoadedImage. Both are static, so every instance and caller shares one queue and
 * one result table.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace Syvelix.ObviZo
{
	/**
	 * The Image Database is the authority for Image metadata. It
	 * loads the Image configuration and make them available.
	 */ 
	public class ImageDatabase : MonoBehaviour {

		public TextAsset _stickersConfig;
		public TextAsset _gogosConfig;
		public TextAsset _gogoIconsConfig;

		/// <summary>
		/// One image entry: its file name under Resources/Images, its orientation, its slot within
		/// its puzzle group and the group it came from.
		/// </summary>
		public class ImageConfig
		{
			public enum ImageGroup
			{
				SinglePortraitCommon,
				SinglePortraitA,
				SinglePortraitTalsatec,
				PuzzlePortraitDoubles,
				PuzzleLandscapeDoubles,
				PuzzleQuadPortrait,
				PuzzleHexPortrait,
				PuzzleTriplePortrait
			}

			public enum Layout {
				SinglePortrait,
				LeftPortraitDouble,
				RightPortraitDouble,
				TopLandscapeDouble,
				BottomLandscapeDouble,
				BottomLeftQuadPortrait,
				BottomRightQuadPortrait,
				LeftTriplePortrait,
				MiddleTriplePortrait,
				RightTriplePortrait
			};

			public string file;
			public bool isPortrait;
			public Layout layout;
			public ImageGroup group;
		};

		private ImageConfig[] stickers;
		private ImageConfig[] gogos;
		private ImageConfig[] gogoIcons;

		public ImageConfig[] Stickers{ get { return stickers; } }
		public ImageConfig[] Gogos{ get { return gogos; } }
		public ImageConfig[] GogoIcons { get { return gogoIcons; } }

		public void Init()
		{
			// All three TextAssets must be assigned. Otherwise Init throws before the loader
			// starts, and no queued image is ever loaded.
			this.stickers = ParseConfig( _stickersConfig.text );
			this.gogos = ParseConfig( _gogosConfig.text );
			this.gogoIcons = ParseConfig ( _gogoIconsConfig.text );
			StartCoroutine( ImageLoader() );
		}

		/**
		 * Parse the JSON data
		 */
		ImageConfig[] ParseConfig( string data )
		{
			Dictionary<string, object> config = Json.Deserialize( data ) as Dictionary<string, object>;
			List<ImageConfig> imageConfigs = new List<ImageConfig>();

			// Groups are appended in this fixed order, so array indexes follow it whatever the key
			// order in the JSON; absent keys are simply skipped.
			if(config.ContainsKey( "singlePortraitCommon"))
				ParseSinglePortraits( config["singlePortraitCommon"] as List<object>, imageConfigs, ImageConfig.ImageGroup.SinglePortraitCommon );

			if(config.ContainsKey( "singlePortraitA"))
				ParseSinglePortraits( config["singlePortraitA"] as List<object>, imageConfigs, ImageConfig.ImageGroup.SinglePortraitA );

			if(config.ContainsKey( "singlePortraitTalsatec"))
				ParseSinglePortraits( config["singlePortraitTalsatec"] as List<object>, imageConfigs, ImageConfig.ImageGroup.SinglePortraitTalsatec );

			if(config.ContainsKey( "puzzlePortraitDoubles" ))
				ParsePortraitDoubles( config["puzzlePortraitDoubles"] as List<object>, imageConfigs );

			if(config.ContainsKey( "puzzleLandscapeDoubles" ))
				ParseLandscapeDoubles( config["puzzleLandscapeDoubles"] as List<object>, imageConfigs );

			if(config.ContainsKey( "puzzleQuadPortrait" ))
				ParseQuadPortraits( config["puzzleQuadPortrait"] as List<object>, imageConfigs );

			if(config.ContainsKey ("puzzleHexPortrait"))
				ParseHexPortraits( config["puzzleHexPortrait"] as List<object>, imageConfigs );

			// The key is read exactly as spelled here, so the JSON must use the same spelling.
			if(config.ContainsKey ("puzzleTripplePortrait"))
				ParseTriplePortraits( config["puzzleTripplePortrait"] as List<object>, imageConfigs );

			return imageConfigs.ToArray();		
		}

		/// <summary>
		/// Receives each new config and its index within its own list, so it can pick a slot from
		/// the index modulo the group size.
		/// </summary>
		private delegate void ImageLayoutParser( ImageConfig imageConfig, int index);

		void ParseImageList( List<object> images, List<ImageConfig> configs, int groupCount, ImageLayoutParser parser )
		{
			// The whole list is dropped, not truncated, when it cannot split into full groups.
			// E.g. 5 entries with group size 2 leave remainder 1, so none are added, while the
			// other lists still load.
			if(images.Count % groupCount != 0)
			{
				Logger.Error( "ImageDatabase", "Invalid image count. Image count was:" + images.Count + ". Group count:" + groupCount);
				return;
			}

			for(int i = 0; i < images.Count; i++)
			{
				ImageConfig imageConfig = new ImageConfig();
				// Each JSON entry must be a string; any other value makes the cast throw.
				imageConfig.file = (string)images[i];
				parser( imageConfig, i );
				configs.Add( imageConfig );
			}
		}

		/// <summary>
		/// The group is passed in so the three single-portrait lists share one parser.
		/// </summary>
		void ParseSinglePortraits( List<object> images, List<ImageConfig> configs, ImageConfig.ImageGroup layoutType )
		{
			ParseImageList( images, configs, 1, delegate(ImageConfig imageConfig, int index) {
				imageConfig.isPortrait = true;
				imageConfig.layout = ImageConfig.Layout.SinglePortrait;
				imageConfig.group = layoutType;
			});
		}

		void ParsePortraitDoubles( List<object> images, List<ImageConfig> configs )
		{
			ParseImageList( images, configs, 2, delegate(ImageConfig imageConfig, int index) {
				imageConfig.isPortrait = true;
				// Even indexes take the left slot and odd ones the right; e.g. entries 0 and 1
				// form one pair, and 2 and 3 the next.
				if( index % 2 == 0 )
					imageConfig.layout = ImageConfig.Layout.LeftPortraitDouble;
				else
					imageConfig.layout = ImageConfig.Layout.RightPortraitDouble;
				imageConfig.group = ImageConfig.ImageGroup.PuzzlePortraitDoubles;
			});
		}

		void ParseLandscapeDoubles( List<object> images, List<ImageConfig> configs )
		{
			ParseImageList( images, configs, 2, delegate(ImageConfig imageConfig, int index) {
				imageConfig.isPortrait = false;
				if( index % 2 == 0 )
					imageConfig.layout = ImageConfig.Layout.TopLandscapeDouble;
				else
					imageConfig.layout = ImageConfig.Layout.BottomLandscapeDouble;
				imageConfig.group = ImageConfig.ImageGroup.PuzzleLandscapeDoubles;
			});
		}

		void ParseQuadPortraits( List<object> images, List<ImageConfig> configs )
		{
			// E.g. index 5 gives 5 % 4 = 1, the right slot of the second group of four.
			ParseImageList( images, configs, 4, delegate(ImageConfig imageConfig, int index) {
				imageConfig.isPortrait = true;
				switch(index % 4) {
				case 0:
					imageConfig.layout = ImageConfig.Layout.LeftPortraitDouble;
					break;
				case 1:
					imageConfig.layout = ImageConfig.Layout.RightPortraitDouble;
					break;
				case 2:
					imageConfig.layout = ImageConfig.Layout.BottomRightQuadPortrait;
					break;
				case 3:
					imageConfig.layout = ImageConfig.Layout.BottomLeftQuadPortrait;
					break;
				}
				imageConfig.group = ImageConfig.ImageGroup.PuzzleQuadPortrait;
			});
		}

		void ParseHexPortraits( List<object> images, List<ImageConfig> configs )
		{
			// Six images per group, with slots chosen by index % 6 from the same portrait layouts
			// the quads use.
			ParseImageList( images, configs, 6, delegate(ImageConfig imageConfig, int index) {
				imageConfig.isPortrait = true;
				switch(index % 6) {
				case 0:
					imageConfig.layout = ImageConfig.Layout.LeftPortraitDouble;
					break;
				case 1:
					imageConfig.layout = ImageConfig.Layout.RightPortraitDouble;
					break;
				case 2:
					imageConfig.layout = ImageConfig.Layout.RightPortraitDouble;
					break;
				case 3:
					imageConfig.layout = ImageConfig.Layout.BottomRightQuadPortrait;
					break;
				case 4:
					imageConfig.layout = ImageConfig.Layout.BottomLeftQuadPortrait;
					break;
				case 5:
					imageConfig.layout = ImageConfig.Layout.LeftPortraitDouble;
					break;
				}
				imageConfig.group = ImageConfig.ImageGroup.PuzzleHexPortrait;
			});
		}

		void ParseTriplePortraits( List<object> images, List<ImageConfig> configs )
		{
			// Three images per group, in left, middle, right order.
			ParseImageList( images, configs, 3, delegate(ImageConfig imageConfig, int index) {
				imageConfig.isPortrait = true;
				switch(index % 3) {
				case 0:
					imageConfig.layout = ImageConfig.Layout.LeftTriplePortrait;
					break;
				case 1:
					imageConfig.layout = ImageConfig.Layout.MiddleTriplePortrait;
					break;
				case 2:
					imageConfig.layout = ImageConfig.Layout.RightTriplePortrait;
					break;
				}
				imageConfig.group = ImageConfig.ImageGroup.PuzzleTriplePortrait;
			});
		}

		/// <summary>
		/// Static, so the queue and results are shared by every ImageDatabase and persist across
		/// scenes.
		/// </summary>
		private static Queue<string> loadQueue = new Queue<string>();
		/// <summary>
		/// Finished loads keyed by file name; an entry stays until ExtractLoadedImage claims it.
		/// </summary>
		private static Dictionary<string, Sprite> loadedImages = new Dictionary<string,Sprite>();

		/// <summary>
		/// Runs forever once started and handles one request at a time. It loads
		/// Resources/Images/&lt;name&gt; asynchronously, stores the result, then waits 0.1 s, so
		/// loads are spaced at least that far apart.
		/// </summary>
		IEnumerator ImageLoader() {

			while(true) {
				if(loadQueue.Count > 0) {
					string imageToLoad = loadQueue.Dequeue();
					ResourceRequest request = Resources.LoadAsync<Sprite>( "Images/" + imageToLoad );
					yield return request;
					// A missing resource stores null here.
					loadedImages[imageToLoad] = request.asset as Sprite;
				}
				
				yield return new WaitForSeconds(0.1f);
			}
		}

		public static void AddToLoadQueue( string image ) {
			loadQueue.Enqueue( image );
		}

		/// <summary>
		/// Hands over a result only once: the entry is removed, so a second call for the same name
		/// returns null until that name is loaded again.
		/// </summary>
		public static Sprite ExtractLoadedImage( string image ) {
			if(!loadedImages.ContainsKey( image ))
				return null;

			Sprite loadedSprite = loadedImages[image];
			loadedImages.Remove( image );

			return loadedSprite;
		}

		public static void CleanUnusedImages() {
			// Frees assets that nothing references any more, such as sprites dropped by
			// ReleaseSprite. ImageManager calls it after a batch of evictions rather than after
			// each one.
			Resources.UnloadUnusedAssets();
		}
	}
}
