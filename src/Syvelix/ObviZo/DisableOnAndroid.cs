/*
 * Deactivates its own GameObject when Start runs, whatever the platform.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
  public class DisableOnAndroid : MonoBehaviour
  {
    // Use this for initialization
    void Start ()
    {
      // Runs once, before this object's first frame update.
      gameObject.SetActive (false);
    }
    
  }
}
