/*
 * While the terms are scrolled, only the page under the scroll position and its neighbours stay
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class TermsOfUseController : MonoBehaviour
    {
        public ScrollRect _scrollRect;
        public GameObject[] _pages;

        public void OnScrollPositionChanged(Vector2 newPosition)
        {
            // Here y is 1 at the top. With 5 pages, y 1 gives index -1, so only page 0 is active.
            // y 0.5 gives index 2 (pages 1 to 3), and y 0 gives index 4 (pages 3 and 4).
            int currentPageIndex = _pages.Length - (int) (_scrollRect.normalizedPosition.y * _pages.Length) - 1;

            for(int i = 0 ; i < _pages.Length; i++) 
            {
                if(i == currentPageIndex - 1 || i == currentPageIndex || i == currentPageIndex + 1) 
                {
                    _pages[i].SetActive(true);
                } 
                else 
                {
                    _pages[i].SetActive(false);
                }
            }
        }
    }
}
