/*
 * Builds a scrolling album of images inside a Unity UI scroll view, then moves groups of its
 * elements in and out of that view so only some are active at once. Setup asks the attached
 * ImageManager for a sorted image set chosen by content type, grows the scrollable content to fit
 * it, and lays the images out row by row from marker RectTransforms scaled by screen width over
 * the base width. It then indexes the images by file name and groups the placed elements into
 * pages. Trigger callbacks on a box collider flag nearby images and request their sprites, while
 * fetch callbacks from each page's first and last image bring neighbouring pages in and push
 * farther ones out. A coroutine frees image memory whenever the vertical scroll is at rest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Syvelix.ObviZo
{
    /// <summary>
    /// Needs an ImageManager and a BoxCollider2D on the same GameObject, since Setup fetches both
    /// with GetComponent. albumImages stays null until Setup has stored it, so Setup must run
    /// before the collider can report triggers.
    /// </summary>
    public class AlbumView : MonoBehaviour, IManagedImageListener
    {
        /// <summary>
        /// Picks which ImageManager factory Setup calls; any value other than Stickers or Gogos
        /// ends in the icon branch.
        /// </summary>
        public enum ContentType
        {
            Stickers,
            Gogos,
            GogoIcons
        }
        
        /// <summary>
        /// Count of consecutive sorted images per paging page; 25 images with a value of 10 give
        /// pages of 10, 10 and 5.
        /// </summary>
        public int _pageSize = 10;
        /// <summary>
        /// Used as the column count of the single-portrait grid: it sets where a row ends, the
        /// row's centre and the row count in the height estimate.
        /// </summary>
        public int _itemsPerPage = 2;
        
        /// <summary>
        /// Fixed count of headers added to the content height when a header prefab is set, matching
        /// the four PlaceHeader calls in PlaceContent.
        /// </summary>
        private const int numOfSectionHeaders = 4;
        
        /// <summary>
        /// Label texts for the four sections, placed in the order common, A, Talsatec, puzzle.
        /// </summary>
        public string _commonSectionHeader = string.Empty;
        public string _portraitASectionHeader = string.Empty;
        public string _talsatecSectionHeader = string.Empty;
        public string _puzzleSectionHeader = string.Empty;
        
        ImageManager imageManager;
        
        public ScrollRect _scrollRect;
        public RectTransform _scrollableContent;
        public ContentType _contentType;
        public Transform _pagingArea;
        
        /// <summary>
        /// Layout anchors in base-layout units; only their anchoredPosition and sizeDelta are read,
        /// and results are multiplied by the resize factor. The top-left, top-right and bottom-left
        /// markers give the grid step, and the others give puzzle columns and item heights. A null
        /// bottom landscape or quad marker turns its vertical offset into zero.
        /// </summary>
        public RectTransform _topLeftMarker;
        public RectTransform _topRightMarker;
        public RectTransform _bottomLeftMarker;
        public RectTransform _leftPortraitDoubleMarker;
        public RectTransform _rightPortraitDoubleMarker;
        public RectTransform _topLandscapeDoubleMarker;
        public RectTransform _bottomLandscapeDoubleMarker;
        public RectTransform _bottomLeftQuadPortraitMarker;
        public RectTransform _leftTriplePortraitMarker;
        public RectTransform _middleTriplePortraitMarker;
        public RectTransform _rightTriplePortraitMarker;
        
        /// <summary>
        /// Prefabs drawn behind each placed item or puzzle group; a null prefab means
        /// PlaceBackground adds nothing for that group.
        /// </summary>
        public RectTransform _singlePortraitBackground;
        public RectTransform _portraitDoubleBackground;
        public RectTransform _landscapeDoubleBackground;
        public RectTransform _quadPortraitBackground;
        public RectTransform _hexPortraitBackground;
        public RectTransform _triplePortraitBackground;
        
        /// <summary>
        /// Reference resolution for scaling: a screen 1080 wide with a base width of 720 gives
        /// xResize 1.5.
        /// </summary>
        public int _baseLayoutWidth;
        public int _baseLayoutHeight;
        
        /// <summary>
        /// Optional prefab placed between single-portrait rows; _separatorYDelta is subtracted from
        /// the row midpoint before scaling.
        /// </summary>
        public RectTransform _separator;
        public float _separatorYDelta;
        
        /// <summary>
        /// Extra content height in base units, scaled by xResize and added once in
        /// UpdateContentSize.
        /// </summary>
        public float _scrollSectionIncrease;
        
        /// <summary>
        /// A null header prefab skips every header and its height. _sectionHeaderHeight moves the
        /// layout cursor down after each header, and _sectionHeaderDeltaY offsets each header from
        /// the cursor.
        /// </summary>
        public SectionHeader _sectionHeader;
        public float _sectionHeaderHeight;
        public float _sectionHeaderDeltaY;
        
        /// <summary>
        /// Filled by PlaceImage and PlaceBackground in placement order; PreparePaging indexes
        /// imageElements with the same index as the sorted image array, so the two must line up.
        /// </summary>
        private List<ElementConfig> imageElements = new List<ElementConfig>();
        private List<ElementConfig> backgroundElements = new List<ElementConfig>();
        private List<Page> pages = new List<Page>();
        
        /// <summary>
        /// Fetched in DisableProximityDetector and kept disabled while Setup builds, so trigger
        /// callbacks, which read albumImages, cannot run before it exists.
        /// </summary>
        private BoxCollider2D proximityDetector;
        
        /// <summary>
        /// Null until Setup has run; keyed by ImageFileName.
        /// </summary>
        public Dictionary<string, ManagedImage> AlbumImages
        {
            get { return albumImages; }
        }
        
        private Dictionary<string, ManagedImage> albumImages;
        
        /// <summary>
        /// The order of steps matters: PlaceContent fills the element lists that PreparePaging
        /// splits into pages, and albumImages must exist before the detector is enabled.
        /// </summary>
        public void Setup(UserData userData, AlbumController albumController)
        {
            imageManager = GetComponent<ImageManager>();
            
            DisableProximityDetector();
            
            ManagedImage[] sortedImages;
            if (_contentType == ContentType.Stickers)
            {
                sortedImages = imageManager.CreateStickers();
            }
            else if (_contentType == ContentType.Gogos)
            {
                sortedImages = imageManager.CreateGogos();
            }
            else // _contentType == ContentType.GogoIcons
            {
                sortedImages = imageManager.CreateGogoIcons();
            }
            
            // Reads the content's current height as one row's height and adds to it, so each call
            // grows the content again.
            UpdateContentSize(sortedImages);
            
            PlaceContent(sortedImages, userData, albumController);
            
            StoreAlbumImages(sortedImages);
            
            PreparePaging(sortedImages);
            
            EnableProximityDetector();
            UpdateProximityDetector();
            
            // Starts a cleanup loop that runs for as long as this behaviour lives; each Setup call
            // starts another one.
            StartCoroutine(OpportunisticCleanup());
        }
        
        private void DisableProximityDetector()
        {
            proximityDetector = GetComponent<BoxCollider2D>();
            proximityDetector.enabled = false;
        }
        
        private void EnableProximityDetector()
        {
            proximityDetector.enabled = true;
        }
        
        /// <summary>
        /// Scales both axes of the collider by the width factor, so it keeps the base layout's
        /// proportions; a size of (400, 800) with factor 1.5 becomes (600, 1200). Each call
        /// multiplies the size again.
        /// </summary>
        private void UpdateProximityDetector()
        {
            float xResize, yResize;
            
            PrepareResizeToolsFromBaseLayout(out xResize, out yResize);
            
            proximityDetector.size = new Vector2(proximityDetector.size.x * xResize, proximityDetector.size.y * xResize);
        }
        
        /// <summary>
        /// Height per pair of landscape doubles is the gap between rows plus the landscape item's
        /// height plus the vertical offset between the two items, scaled. Integer division means an
        /// odd count rounds down. Example: deltaY -300, double height 250 (gap 50), landscape
        /// height 200, offset -210, factor 1.5 gives 690 per pair, and 4 images give 1380.
        /// </summary>
        private float GetHeightFromPuzzleLandscapeDoubles(float xResize, float deltaY, float deltaYLandscapeDoubles, int numOfPuzzleLandscapeDoubles)
        {
            if(_topLandscapeDoubleMarker == null)
            {
                return 0f;
            }
            
            return ((GetDistanceBetweenSinglePortraitExtremes(deltaY) + _topLandscapeDoubleMarker.sizeDelta.y + Mathf.Abs(deltaYLandscapeDoubles)) * xResize)
                    * (numOfPuzzleLandscapeDoubles / 2);
        }

        /// <summary>
        /// Each group of four spans two rows, so it adds the gap, one double height and the offset
        /// between its rows. The early return for zero also avoids reading
        /// _leftPortraitDoubleMarker, which layouts without puzzles may leave null.
        /// </summary>
        private float GetHeightFromPuzzleQuadPortraits(float xResize, float deltaY, float deltaYClosePortraits,int numOfPuzzleQuadPortraits)
        {
            if(numOfPuzzleQuadPortraits == 0)
            {
                return 0f;
            }
            
            return ((GetDistanceBetweenSinglePortraitExtremes(deltaY) + _leftPortraitDoubleMarker.sizeDelta.y + Mathf.Abs(deltaYClosePortraits)) * xResize) * (numOfPuzzleQuadPortraits / 4);
        }
        
        /// <summary>
        /// Each group of six spans three rows, so the offset between rows is counted twice.
        /// </summary>
        private float GetHeightFromPuzzleHexPortraits(float xResize, float deltaY, float deltaYClosePortraits,int numOfPuzzleHexPortraits)
        {
            if(numOfPuzzleHexPortraits == 0)
            {
                return 0f;
            }
            
            return ((GetDistanceBetweenSinglePortraitExtremes(deltaY) + _leftPortraitDoubleMarker.sizeDelta.y + (2f*Mathf.Abs(deltaYClosePortraits))) * xResize) * (numOfPuzzleHexPortraits / 6);
        }
        
        /// <summary>
        /// Three side-by-side items take one row: gap plus triple item height per group of three.
        /// </summary>
        private float GetHeightFromPuzzleTriplePortraits(float xResize, float deltaY,int numOfPuzzleTripplePortraits)
        {
            if(numOfPuzzleTripplePortraits == 0)
            {
                return 0f;
            }
            
            return ((GetDistanceBetweenSinglePortraitExtremes(deltaY) + _leftTriplePortraitMarker.sizeDelta.y) * xResize) * (numOfPuzzleTripplePortraits / 3);
        }

        /// <summary>
        /// Counts the images by group, estimates the height of each group's layout in screen units,
        /// and sets the content height to their sum plus headers and the extra section height.
        /// Groups not listed in the switch add no height.
        /// </summary>
        private void UpdateContentSize(ManagedImage[] images)
        {
            float xResize, yResize;
            PrepareResizeToolsFromBaseLayout(out xResize, out yResize);
            
            float startX, startY, deltaX, deltaY, centerX, deltaYLandscapeDoubles, deltaYClosePortraits;
            PreparePlacementToolsFromMarkers(out startX, out startY, out deltaX, out deltaY, out centerX, out deltaYLandscapeDoubles, out deltaYClosePortraits);

            int numOfSinglePortraits = 0;
            int numOfPuzzlePortraitDoubles = 0;
            int numOfPuzzleLandscapeDoubles = 0;
            int numOfPuzzleQuadPortraits = 0;
            int numOfPuzzleHexPortraits = 0;
            int numOfPuzzleTripplePortraits = 0;
            foreach(ManagedImage image in images)
            {
                switch(image.Config.group)
                {
                    case ImageDatabase.ImageConfig.ImageGroup.SinglePortraitA:
                    case ImageDatabase.ImageConfig.ImageGroup.SinglePortraitTalsatec:
                    case ImageDatabase.ImageConfig.ImageGroup.SinglePortraitCommon:
                        ++numOfSinglePortraits;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzlePortraitDoubles:
                        ++numOfPuzzlePortraitDoubles;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleLandscapeDoubles:
                        ++numOfPuzzleLandscapeDoubles;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleQuadPortrait:
                        ++numOfPuzzleQuadPortraits;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleHexPortrait:
                        ++numOfPuzzleHexPortraits;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleTriplePortrait:
                        ++numOfPuzzleTripplePortraits;
                        break;
                }
            }
            
			// Both axes use the width factor. The prefab's current height, scaled, serves as the
			// row height for single portraits and portrait doubles.
			Vector2 prevAnchoredPosition = new Vector2(_scrollableContent.anchoredPosition.x * xResize, _scrollableContent.anchoredPosition.y * xResize);
			Vector2 prevContentSize = new Vector2(_scrollableContent.sizeDelta.x * xResize, _scrollableContent.sizeDelta.y * xResize);
			
			// One row per _itemsPerPage singles, rounded up: 7 singles in 2 columns take 4 rows.
			// The three single groups share rows, because PlaceSinglePortraits carries the cursor
			// across them.
			float singlePortraitsHeight = prevContentSize.y * Mathf.CeilToInt((float) numOfSinglePortraits / _itemsPerPage);
			// One row per pair, using float division, so an odd count adds half a row.
			float portraitDoublesHeight = prevContentSize.y * numOfPuzzlePortraitDoubles/2f;
            
            float landscapeDoublesHeight = GetHeightFromPuzzleLandscapeDoubles(xResize, deltaY, deltaYLandscapeDoubles, numOfPuzzleLandscapeDoubles);

            float quadPortraitsHeight = GetHeightFromPuzzleQuadPortraits(xResize, deltaY, deltaYClosePortraits, numOfPuzzleQuadPortraits);

            float hexPortraitsHeight = GetHeightFromPuzzleHexPortraits(xResize, deltaY, deltaYClosePortraits, numOfPuzzleHexPortraits);
			
            float triplePortraitsHeight = GetHeightFromPuzzleTriplePortraits(xResize, deltaY, numOfPuzzleTripplePortraits);

            float scrollSectionIncrease = _scrollSectionIncrease * xResize;
            
			// The content already has prevContentSize.y of height, so it is subtracted to get the
			// amount to add; for example, 4 rows of 300 and a 100 extra on a 300-high content give
			// an increase of 1000.
			float heightIncrease = singlePortraitsHeight + portraitDoublesHeight + landscapeDoublesHeight + quadPortraitsHeight + hexPortraitsHeight + triplePortraitsHeight + scrollSectionIncrease - prevContentSize.y;
            
            if(_sectionHeader != null)
            {
                // 4 section headers
                heightIncrease += numOfSectionHeaders * _sectionHeaderHeight *xResize;
            }

			// Moving the anchored position down by half the increase keeps the top edge in place
			// when the content's pivot is centred vertically.
			_scrollableContent.anchoredPosition = new Vector2(prevAnchoredPosition.x, prevAnchoredPosition.y - (heightIncrease/2f));
			_scrollableContent.sizeDelta = new Vector2(prevContentSize.x, prevContentSize.y + heightIncrease);
        }
        
        /// <summary>
        /// In Unity UI, y grows upward, so deltaY is negative when the bottom-left marker is below
        /// the top-left one. centerX is the midpoint of a full row: startX -150, deltaX 300 and 2
        /// columns give 0.
        /// </summary>
        private void PreparePlacementToolsFromMarkers(out float startX, out float startY, out float deltaX, out float deltaY, out float centerX, out float deltaYLandscapeDoubles, out float deltaYClosePortraits)
        {
            startX = _topLeftMarker.anchoredPosition.x;
            startY = _topLeftMarker.anchoredPosition.y;
            deltaX = _topRightMarker.anchoredPosition.x - _topLeftMarker.anchoredPosition.x;
            deltaY = _bottomLeftMarker.anchoredPosition.y - _topLeftMarker.anchoredPosition.y;
            centerX = startX + deltaX*(_itemsPerPage-1)*0.5f;
            
            if(_bottomLandscapeDoubleMarker == null)
            {
                deltaYLandscapeDoubles = 0f;
            }
            else
            {
                // Needs _topLandscapeDoubleMarker whenever the bottom landscape marker is set.
                deltaYLandscapeDoubles = _bottomLandscapeDoubleMarker.anchoredPosition.y - _topLandscapeDoubleMarker.anchoredPosition.y;
            }
            
            if(_bottomLeftQuadPortraitMarker == null)
            {
                deltaYClosePortraits = 0f;
            }
            else
            {
                // Vertical offset between the stacked rows of a quad or hex group, measured from
                // the portrait double marker.
                deltaYClosePortraits = _bottomLeftQuadPortraitMarker.anchoredPosition.y - _leftPortraitDoubleMarker.anchoredPosition.y;
            }
        }
        
        /// <summary>
        /// yResize comes from the height ratio; the placement code mostly passes xResize for both
        /// axes so items keep their base proportions.
        /// </summary>
        private void PrepareResizeToolsFromBaseLayout(out float xResize, out float yResize)
        {
            xResize = (float) Screen.width / _baseLayoutWidth;
            yResize = (float) Screen.height / _baseLayoutHeight;
        }
        
        /// <summary>
        /// Scales through localScale instead of sizeDelta and moves to first sibling so it draws
        /// behind items. Separators are kept in neither element list, so paging never moves them.
        /// </summary>
        private void PlaceSeparator(float posY, float xResize, float yResize)
        {
            RectTransform separator = Instantiate(_separator) as RectTransform;

            separator.SetParent(_scrollableContent.transform);
            separator.anchorMax = new Vector2(0.5f, 1f);
            separator.anchorMin = new Vector2(0.5f, 1f);
            separator.anchoredPosition = new Vector2(0f, (posY - _separatorYDelta) * yResize);
			separator.localScale = new Vector3(xResize, yResize, 1f);
            separator.SetAsFirstSibling();
        }
        
        /// <summary>
        /// The AlbumController builds the item; its base position and size are scaled here, and
        /// localScale is reset to 1 after SetParent so scaling is not applied twice. The final
        /// values are recorded so SwapPageIn can restore them.
        /// </summary>
        private void PlaceImage(ManagedImage image, UserData userData, AlbumController albumController, float x, float y, float xResize, float yResize)
        {
            RectTransform rectTransform = albumController.CreateItem(image, userData);
            
            Vector2 finalAnchoredPosition = new Vector2(x * xResize, y * yResize);
            Vector2 finalSizeDelta = new Vector2(rectTransform.sizeDelta.x * xResize, rectTransform.sizeDelta.y * yResize);
            
            rectTransform.SetParent(_scrollableContent.transform);
            rectTransform.anchorMax = new Vector2(0.5f, 1f);
            rectTransform.anchorMin = new Vector2(0.5f, 1f);
            rectTransform.anchoredPosition = finalAnchoredPosition;
            rectTransform.sizeDelta = finalSizeDelta;
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
            
            ElementConfig elementConfig = new ElementConfig(rectTransform, finalAnchoredPosition, finalSizeDelta);
            imageElements.Add(elementConfig);
        }
        
        /// <summary>
        /// Same placement as PlaceImage but first sibling, so it renders behind items; a null
        /// prefab returns before anything is recorded.
        /// </summary>
        private void PlaceBackground(RectTransform backgroundPrefab, float x, float y, float xResize, float yResize)
        {
            if(backgroundPrefab == null)
            {
                return;
            }
            
            RectTransform rectTransform = Instantiate(backgroundPrefab) as RectTransform;
            
            Vector2 finalAnchoredPosition = new Vector2(x * xResize, y * yResize);
            Vector2 finalSizeDelta = new Vector2(rectTransform.sizeDelta.x * xResize, rectTransform.sizeDelta.y * yResize);
            
            rectTransform.SetParent(_scrollableContent.transform);
            rectTransform.anchorMax = new Vector2(0.5f, 1f);
            rectTransform.anchorMin = new Vector2(0.5f, 1f);
            rectTransform.anchoredPosition = finalAnchoredPosition;
            rectTransform.sizeDelta = finalSizeDelta;
            rectTransform.localScale = new Vector3(1f, 1f, 1f);
            rectTransform.SetAsFirstSibling();
            
            ElementConfig elementConfig = new ElementConfig(rectTransform, finalAnchoredPosition, finalSizeDelta);
            backgroundElements.Add(elementConfig);
        }
        
        /// <summary>
        /// Despite the local name, the value is the x of the last column: startX -150, deltaX 300
        /// and 2 columns give 150. The comparison is approximate because currX is built by repeated
        /// float additions.
        /// </summary>
        private bool IsAtEndOfLine(float startX, float currX, float deltaX)
        {
            float centerX = startX + deltaX * (_itemsPerPage-1);
            return Mathf.Approximately(centerX, currX);
        }
        
        /// <summary>
        /// Called with the number of single portraits placed, since singles are placed first from
        /// index 0. A partial last row must be closed here because PlaceSinglePortraits only moves
        /// to the next row after a full one.
        /// </summary>
        private bool FinalLineIsNotComplete(int index)
        {
            // example for 3 columns: 3 (3*1) = 0 ; 6 (3*2) = 0 ; 7 (3*2+1) = 1 ; 8 (3*2+2) = 2
            return (index % _itemsPerPage != 0);
        }
        
        /// <summary>
        /// Consumes consecutive images of one group starting at index, left to right, and stops at
        /// the first image of another group. The cursor and index are passed by ref so the next
        /// section continues in the same row.
        /// </summary>
        private void PlaceSinglePortraits(ManagedImage[] images, UserData userData, AlbumController albumController,
            float startX, float deltaX, float deltaY, float xResize, ref float currX, ref float currY, ref int index, ImageDatabase.ImageConfig.ImageGroup layoutType)
        {
            while(index < images.Length && images[index].Config.group == layoutType)
            {
                // The width factor is passed for both axes so items keep their base aspect ratio.
                PlaceImage(images[index], userData, albumController, currX, currY, xResize, xResize);
                PlaceBackground(_singlePortraitBackground, currX, currY, xResize, xResize);

                if(IsAtEndOfLine (startX, currX, deltaX))
                {
                    if(_separator != null)
                    {
                        // Placed halfway between the finished row and the next row.
                        PlaceSeparator(currY + (deltaY * 0.5f), xResize, xResize);
                    }
                    
                    currX = startX;
                    currY = currY + deltaY;
                }
                else
                {
                    currX = currX + deltaX;
                }
                
                ++index;
            }
        }
        
        /// <summary>
        /// Instantiates a header, scales its position and size, and sets its label text; the caller
        /// moves the cursor past it.
        /// </summary>
        private void PlaceHeader(float x, float y, float xResize, float yResize, string message)
        {
            SectionHeader header = Instantiate(_sectionHeader) as SectionHeader;
            RectTransform headerTransform = header.GetComponent<RectTransform>();
            headerTransform.SetParent(_scrollableContent);
            headerTransform.anchoredPosition = new Vector2(x*xResize, y*yResize);
            headerTransform.sizeDelta = new Vector2(headerTransform.sizeDelta.x * xResize, headerTransform.sizeDelta.y * yResize);
            headerTransform.localScale = new Vector3(1f, 1f, 1f);
            
            header.UpdateLabel(message);
        }
        
		/// <summary>
		/// Gap between the bottom of one row and the top of the next: the row step's magnitude
		/// minus the portrait double marker's height, so 300 and 250 give 50.
		/// </summary>
		private float GetDistanceBetweenSinglePortraitExtremes(float deltaY)
		{
			return Mathf.Abs(deltaY) - _leftPortraitDoubleMarker.sizeDelta.y;
		}
		
        /// <summary>
        /// Walks a layout cursor (currX, currY) in base units down the content. Three
        /// single-portrait sections come first, each after its header. Then a partial last row is
        /// closed, the puzzle header is placed, and the puzzle groups follow in the fixed order
        /// portrait doubles, landscape doubles, quad, hex and triple. Each puzzle loop consumes a
        /// fixed number of images, so the sorted array must follow this group order.
        /// </summary>
        private void PlaceContent(ManagedImage[] images, UserData userData, AlbumController albumController)
        {
            float startX, startY, deltaX, deltaY, centerX, deltaYLandscapeDoubles, deltaYClosePortraits;
            PreparePlacementToolsFromMarkers(out startX, out startY, out deltaX, out deltaY, out centerX, out deltaYLandscapeDoubles, out deltaYClosePortraits);
            
            float xResize, yResize;
            PrepareResizeToolsFromBaseLayout(out xResize, out yResize);

            float currX = startX;
            float currY = startY;

            int index = 0;
            
            // -- Section Header - Stickers
            if(_sectionHeader != null)
            {
                // The cursor stays in base units, so the header height is subtracted unscaled.
                PlaceHeader(centerX, currY+_sectionHeaderDeltaY, xResize, xResize, _commonSectionHeader);
                currY -= _sectionHeaderHeight;
            }

            PlaceSinglePortraits(images, userData, albumController, startX, deltaX, deltaY, xResize, ref currX, ref currY, ref index, ImageDatabase.ImageConfig.ImageGroup.SinglePortraitCommon);
            
            // -- Section Header - A
            if(_sectionHeader != null)
            {
                PlaceHeader(centerX, currY + _sectionHeaderDeltaY, xResize, xResize, _portraitASectionHeader);
                currY -= _sectionHeaderHeight;
            }
            
            PlaceSinglePortraits(images, userData, albumController, startX, deltaX, deltaY, xResize, ref currX, ref currY, ref index, ImageDatabase.ImageConfig.ImageGroup.SinglePortraitA);
            
            // -- Section Header - Talsatec
            if(_sectionHeader != null)
            {
                PlaceHeader(centerX, currY + _sectionHeaderDeltaY, xResize, xResize, _talsatecSectionHeader);
                currY -= _sectionHeaderHeight;
            }

            PlaceSinglePortraits(images, userData, albumController, startX, deltaX, deltaY, xResize, ref currX, ref currY, ref index, ImageDatabase.ImageConfig.ImageGroup.SinglePortraitTalsatec);
            
            // Example with 2 columns: 7 singles leave 1 in the last row, so a separator is placed
            // and the cursor moves to the next row.
            if(FinalLineIsNotComplete(index))
            {
                if(_separator != null)
                {
                    PlaceSeparator(currY + (deltaY * 0.5f), xResize, xResize);
                }
                
                currX = startX;
                currY = currY + deltaY;
            }
            
            // -- Section Header - Puzzle
            if(_sectionHeader != null)
            {
                PlaceHeader(centerX, currY + _sectionHeaderDeltaY, xResize, xResize, _puzzleSectionHeader);
                currY -= _sectionHeaderHeight;
            }

            // The puzzle header above is still placed on this path.
            if(_leftPortraitDoubleMarker == null)
            {
                // haven't implemented puzzles for this layout... so let's just exit
                return;
            }
            
            // Gap between rows, used to change the vertical step where neighbouring groups have
            // different item heights.
            float distanceBetweenTopPortraitAndCenter = GetDistanceBetweenSinglePortraitExtremes(deltaY);
            
            // Each pair sits side by side at the left and right double markers, with one
            // background centred between them.
            while(index < images.Length && images[index].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzlePortraitDoubles)
            {
                PlaceImage(images[index], userData, albumController, _leftPortraitDoubleMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+1], userData, albumController, _rightPortraitDoubleMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceBackground(_portraitDoubleBackground, centerX, currY, xResize, xResize);
                
                // Before landscape doubles, the step is the gap plus half of each item's height,
                // so the centres fit the different heights: cursor 0, gap 50, double height 250
                // and landscape height 200 give -275.
                if(index+2 < images.Length && images[index+2].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleLandscapeDoubles)
                {
                    currY = currY - distanceBetweenTopPortraitAndCenter - (0.5f * _leftPortraitDoubleMarker.sizeDelta.y) - (0.5f * _topLandscapeDoubleMarker.sizeDelta.y);
                }
                else
                {
                    currY = currY + deltaY;
                }
                
                index += 2;
            }
            
            // The two items stack vertically at the centre, the second shifted by the landscape
            // offset, with the background at their midpoint.
            while(index < images.Length && images[index].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleLandscapeDoubles)
            {
                PlaceImage(images[index], userData, albumController, centerX, currY, xResize, xResize);
                PlaceImage(images[index + 1], userData, albumController, centerX, currY + (deltaYLandscapeDoubles), xResize, xResize);
                PlaceBackground(_landscapeDoubleBackground, centerX, currY + (deltaYLandscapeDoubles * 0.5f), xResize, xResize);
                
                // Another landscape pair follows after the offset, the gap and one full landscape
                // height; otherwise the cursor moves half a landscape and half a portrait height
                // past the gap to reach the next portrait-sized row.
                if(index+2 < images.Length && images[index+2].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleLandscapeDoubles)
                {
                    currY = currY + (deltaYLandscapeDoubles) - distanceBetweenTopPortraitAndCenter - (_topLandscapeDoubleMarker.sizeDelta.y);
                }
                else
                {
                    currY = currY + (deltaYLandscapeDoubles) - distanceBetweenTopPortraitAndCenter - (0.5f * _topLandscapeDoubleMarker.sizeDelta.y)
                            - (0.5f * _leftPortraitDoubleMarker.sizeDelta.y);
                }
                
                index += 2;
            }
            
            // A 2x2 block: the top row is left then right, and the bottom row is right then left;
            // the cursor then moves past both rows.
            while(index < images.Length && images[index].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleQuadPortrait)
            {
                PlaceImage(images[index], userData, albumController, _leftPortraitDoubleMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+1], userData, albumController, _rightPortraitDoubleMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+2], userData, albumController, _rightPortraitDoubleMarker.anchoredPosition.x, currY + (deltaYClosePortraits), xResize, xResize);
                PlaceImage(images[index+3], userData, albumController, _leftPortraitDoubleMarker.anchoredPosition.x, currY + (deltaYClosePortraits), xResize, xResize);
                PlaceBackground(_quadPortraitBackground, centerX, currY + (deltaYClosePortraits * 0.5f), xResize, xResize);
                
                currY = currY + (deltaYClosePortraits) + deltaY;
                
                index += 4;
            }
            
            // Three rows of two placed clockwise from the top left, with the background centred on
            // the middle row.
            while(index < images.Length && images[index].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleHexPortrait)
            {
                PlaceImage(images[index], userData, albumController, _leftPortraitDoubleMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+1], userData, albumController, _rightPortraitDoubleMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+2], userData, albumController, _rightPortraitDoubleMarker.anchoredPosition.x, currY + (deltaYClosePortraits), xResize, xResize);
                PlaceImage(images[index+3], userData, albumController, _rightPortraitDoubleMarker.anchoredPosition.x, currY + (2*deltaYClosePortraits), xResize, xResize);
                PlaceImage(images[index+4], userData, albumController, _leftPortraitDoubleMarker.anchoredPosition.x, currY + (2*deltaYClosePortraits), xResize, xResize);
                PlaceImage(images[index+5], userData, albumController, _leftPortraitDoubleMarker.anchoredPosition.x, currY + (deltaYClosePortraits), xResize, xResize);
                PlaceBackground(_hexPortraitBackground, centerX, currY + deltaYClosePortraits, xResize, xResize);

                // Before triples, the step uses half the double height and half the triple height
                // so the centres fit; otherwise it is the block's extent plus a normal row step.
                if(index+6 < images.Length && images[index+6].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleTriplePortrait)
                {
                    currY = currY + (deltaYClosePortraits * 2) - distanceBetweenTopPortraitAndCenter - (0.5f * _leftPortraitDoubleMarker.sizeDelta.y) - (0.5f * _leftTriplePortraitMarker.sizeDelta.y);
                }
                else
                {
                    currY = currY + (deltaYClosePortraits * 2) + deltaY;
                }
                
                index += 6;
            }
            
            // Three items per row at the left, middle and right triple markers.
            while(index < images.Length && images[index].Config.group == ImageDatabase.ImageConfig.ImageGroup.PuzzleTriplePortrait)
            {
                PlaceImage(images[index], userData, albumController, _leftTriplePortraitMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+1], userData, albumController, _middleTriplePortraitMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceImage(images[index+2], userData, albumController, _rightTriplePortraitMarker.anchoredPosition.x, currY, xResize, xResize);
                PlaceBackground(_triplePortraitBackground, centerX, currY, xResize, xResize);
                
                currY = currY + deltaY;
                
                index += 3;
            }
        }
        
        /// <summary>
        /// Rebuilt on each call; a duplicate file name keeps the last image with that name.
        /// </summary>
        private void StoreAlbumImages(ManagedImage[] images)
        {
            albumImages = new Dictionary<string, ManagedImage>(images.Length);
            
            foreach(ManagedImage img in images)
            {
                albumImages[img.ImageFileName] = img;
            }
        }

        /// <summary>
        /// Splits the sorted images into pages of _pageSize consecutive indices and listens to each
        /// page's first and last image. Each background is then given to the page holding its
        /// group's first image. Finally every page is parked under _pagingArea and page 0 is
        /// brought back. Without a paging area, no pages are made and all elements stay in the
        /// scroll content.
        /// </summary>
        private void PreparePaging(ManagedImage[] images)
        {
            if(_pagingArea == null)
            {
                return;
            }
            // create pages
            int numOfPages = Mathf.CeilToInt((float) images.Length / _pageSize);
            for(int i = 0; i < numOfPages; ++i)
            {
                Page page = new Page();
                page.controlImages = new List<ManagedImage>();
                page.imageContent = new List<ElementConfig>();
                page.backgroundContent = new List<ElementConfig>();
                
                page.controlImages.Add(images[i*_pageSize]);
                // A short last page has only its first image as a control: with 25 images, page 2
                // starts at 20, and index 29 is out of range.
                if((i*_pageSize+(_pageSize-1)) < images.Length)
                {
                    page.controlImages.Add(images[i*_pageSize+(_pageSize-1)]);
                }
                // Only control images are registered, so OnImageFetch only ever receives images
                // that belong to some page.
                page.controlImages.ForEach(img => img.AddListener(this));
                
                for(int j = 0; j < _pageSize; ++j)
                {
                    if((i*_pageSize+j) < images.Length)
                    {
                        page.imageContent.Add(imageElements[i*_pageSize+j]);
                    }
                }
                
                pages.Add(page);
            }
            
            // resolve backgrounds
            int imageIndex = 0;
            
            foreach(ElementConfig backgroundConfig in backgroundElements)
            {
                // Elements are matched by reference. A group that crosses a page boundary puts its
                // background on the page of its first image.
                Page targetPage = pages.Find(page => page.imageContent.Exists(imageConfig => imageConfig == imageElements[imageIndex]));
                targetPage.backgroundContent.Add(backgroundConfig);
                
                // Advances by the group's size so imageIndex lands on the next group's first
                // image; this needs one background per group, in placement order.
                switch(images[imageIndex].Config.group)
                {
                    case ImageDatabase.ImageConfig.ImageGroup.SinglePortraitCommon:
                    case ImageDatabase.ImageConfig.ImageGroup.SinglePortraitA:
                    case ImageDatabase.ImageConfig.ImageGroup.SinglePortraitTalsatec:
                        ++imageIndex;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzlePortraitDoubles:
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleLandscapeDoubles:
                        imageIndex += 2;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleQuadPortrait:
                        imageIndex += 4;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleHexPortrait:
                        imageIndex += 6;
                        break;
                    case ImageDatabase.ImageConfig.ImageGroup.PuzzleTriplePortrait:
                        imageIndex += 3;
                        break;
                }
            }
            
            // init state
            for(int i = 0; i < pages.Count; ++i)
            {
                SwapPageOut(i);
            }
            
            SwapPageIn(0);
            
            Logger.Log("AlbumView", "Paging prepared. Num of Pages: " + numOfPages);
        }
        
        /// <summary>
        /// Finds the page whose control image was fetched, then keeps the pages one away swapped in
        /// and those two away swapped out. Example with 6 pages: a fetch on page 3 brings in pages
        /// 2 and 4 and parks pages 1 and 5. The page itself is not changed here.
        /// </summary>
        public void OnImageFetch(ManagedImage image)
        {
            int index = 0;
            while(!pages[index].controlImages.Exists(ctrlImg => ctrlImg == image))
            {
                ++index;
            }
            
            if(index > 0)
            {
                if(!pages[index-1].isSwappedIn)
                {
                    SwapPageIn(index-1);
                }
            }
            if(index > 1)
            {
                if(pages[index-2].isSwappedIn)
                {
                    SwapPageOut(index-2);
                }
            }
            if(index < (pages.Count-1))
            {
                if(!pages[index+1].isSwappedIn)
                {
                    SwapPageIn(index+1);
                }
            }
            if(index < (pages.Count-2))
            {
                if(pages[index+2].isSwappedIn)
                {
                    SwapPageOut(index+2);
                }
            }
        }
        
        /// <summary>
        /// Required by IManagedImageListener; a release changes no paging state.
        /// </summary>
        public void OnImageRelease(ManagedImage image)
        {
        }
        
        /// <summary>
        /// Reparents the page's elements under the paging area, so they leave the scroll content
        /// but stay alive, and lets components that opt in scale back their UI work. Their
        /// positions stay recorded in ElementConfig.
        /// </summary>
        private void SwapPageOut(int page)
        {
            pages[page].imageContent.ForEach(imageConfig =>
            {
                imageConfig.transform.SetParent(_pagingArea);
                
                CollectionItem collectionItem = imageConfig.transform.GetComponent<CollectionItem>();
                if(collectionItem != null && collectionItem.ShouldUpdateUIComponentsForOptimization)
                {
                    collectionItem.UpdateUIComponentsForOptimization(false);
                }
            });
            
            pages[page].backgroundContent.ForEach(backgroundConfig =>
            {
                backgroundConfig.transform.SetParent(_pagingArea);
                
                AlbumElementBackground albumElementBackground = backgroundConfig.transform.GetComponent<AlbumElementBackground>();
                if(albumElementBackground != null && albumElementBackground.ShouldUpdateUIComponentsForOptimization)
                {
                    albumElementBackground.UpdateUIComponentsForOptimization(false);
                }
            });
            
            pages[page].isSwappedIn = false;
        }
        
        /// <summary>
        /// SetParent keeps world placement by default, so the recorded anchored position and a unit
        /// scale are restored afterwards. Backgrounds go to first sibling to stay behind the items.
        /// </summary>
        private void SwapPageIn(int page)
        {
            pages[page].imageContent.ForEach(imageConfig =>
            {
                imageConfig.transform.SetParent(_scrollableContent.transform);
                imageConfig.transform.anchoredPosition = imageConfig.anchoredPosition;
                imageConfig.transform.localScale = new Vector3(1f, 1f, 1f);
                
                CollectionItem collectionItem = imageConfig.transform.GetComponent<CollectionItem>();
                if(collectionItem != null && collectionItem.ShouldUpdateUIComponentsForOptimization)
                {
                    collectionItem.UpdateUIComponentsForOptimization(true);
                }
            });
            
            pages[page].backgroundContent.ForEach(backgroundConfig =>
            {
                backgroundConfig.transform.SetParent(_scrollableContent.transform);
                backgroundConfig.transform.anchoredPosition = backgroundConfig.anchoredPosition;
                backgroundConfig.transform.localScale = new Vector3(1f, 1f, 1f);
                backgroundConfig.transform.SetAsFirstSibling();
                
                AlbumElementBackground albumElementBackground = backgroundConfig.transform.GetComponent<AlbumElementBackground>();
                if(albumElementBackground != null && albumElementBackground.ShouldUpdateUIComponentsForOptimization)
                {
                    albumElementBackground.UpdateUIComponentsForOptimization(true);
                }
            });
            
            pages[page].isSwappedIn = true;
        }
        
        /// <summary>
        /// Only objects tagged as managed images whose file name belongs to this album are flagged
        /// and asked to load their sprite, so images from other albums passing the collider are
        /// left alone.
        /// </summary>
        void OnTriggerEnter2D(Collider2D collider)
        {
            if(collider.tag == AppTags.ManagedImage)
            {
                ManagedImage managedImage = collider.gameObject.GetComponent<ManagedImage>();
                
                if(albumImages.ContainsKey(managedImage.ImageFileName))
                {
                    managedImage.IsCloseToRendering = true;

                    managedImage.FetchSprite();
                }
            }
                
        }
        
        /// <summary>
        /// Clears the flag only; nothing here unloads the sprite.
        /// </summary>
        void OnTriggerExit2D(Collider2D collider)
        {
            if(collider.tag == AppTags.ManagedImage)
            {
                ManagedImage managedImage = collider.gameObject.GetComponent<ManagedImage>();
                if(albumImages.ContainsKey(managedImage.ImageFileName))
                {
                    managedImage.IsCloseToRendering = false;
                }
            }
        }
        
        /// <summary>
        /// Ends at once without a scroll rect; otherwise it polls every 0.1 s. When the vertical
        /// velocity is about zero, it cleans up image memory and waits 2 s before checking again.
        /// </summary>
        private IEnumerator OpportunisticCleanup()
        {
            if(_scrollRect == null)
            {
                yield break;
            }
            
            while(true)
            {
                if(Mathf.Approximately(_scrollRect.velocity.y, 0f))
                {
                    Logger.Log("AlbumView", "Opportunistic Cleanup for " + gameObject.name);
                    imageManager.CleanUpImageMemory();
                    yield return new WaitForSeconds(2f);
                }
                else
                {
                    yield return new WaitForSeconds(0.1f);
                }
            }
        }
        
        /// <summary>
        /// Holds a placed element with the scaled position and size recorded at placement;
        /// SwapPageIn restores the position from it.
        /// </summary>
        private class ElementConfig
        {
            public RectTransform transform;
            public Vector2 anchoredPosition;
            public Vector2 sizeDelta;
            
            public ElementConfig(RectTransform t, Vector2 ap, Vector2 sd)
            {
                transform = t;
                anchoredPosition = ap;
                sizeDelta = sd;
            }
            
        }
        
        /// <summary>
        /// One paging unit: its first and last image as controls, its item and background elements,
        /// and whether those elements currently sit in the scroll content.
        /// </summary>
        private class Page
        {
            public List<ManagedImage> controlImages;
            public List<ElementConfig> imageContent;
            public List<ElementConfig> backgroundContent;
            
            public bool isSwappedIn;
        }
    }
}
