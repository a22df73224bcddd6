/*
 * Serializable data for one character: its image file name, its name and four integer trait
 * scores.
 */
using System;

namespace Syvelix.ObviZo
{
    [Serializable]
    public class Gogo
    {
        public string _imageFileName;
        public string _name;
        public int _courage;
        public int _humour;
        public int _teamSpirit;
        public int _friendship;
    }
}
