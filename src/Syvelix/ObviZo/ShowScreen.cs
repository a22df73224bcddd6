/*
 * Shows exactly one screen from a set: the matching entry is activated and every other entry is
 * deactivated. If screenToShow is not in the array, all of them end up inactive.
 */
using UnityEngine;

namespace Syvelix.ObviZo
{
    public class ShowScreen
    {
        public static void Show(GameObject screenToShow, GameObject[] screens)
        {
            foreach(GameObject g in screens)
            {
                if(g == screenToShow)
                    g.SetActive(true);
                else
                    g.SetActive(false);
            }
        }
    }
}
