/*
 * Switches an element's GameObject and its Image component on or off together. Both references are
 * fetched on the first call and reused afterwards.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Syvelix.ObviZo
{
    public class AlbumElementBackground : MonoBehaviour
    {
        public bool _shouldUpdateUIComponentsForOptimization = false;

        private GameObject        go;
        private Image             image;

        public bool ShouldUpdateUIComponentsForOptimization
        {
            get { return _shouldUpdateUIComponentsForOptimization; }
        }

        private void CacheReferences()
        {
            go    = gameObject;
            image = GetComponent<Image>();
        }

        public void UpdateUIComponentsForOptimization(bool enabled)
        {
            // A null go means the references were never cached, so CacheReferences fills go and
            // image together.
            if(go == null)
            {
                CacheReferences();
            }

            go.SetActive(enabled);
            image.enabled = enabled;
        }
    }
}
