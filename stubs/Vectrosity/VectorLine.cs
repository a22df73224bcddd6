// Stand-in for Vectrosity's VectorLine: a renderer stand-in that keeps the points and the colour and draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Continuous, Discrete }

    public enum Joins { Weld, Fill, None }

    public class VectorLine
    {
        public static int vectorLayer3D;
        static Camera camera3D;

        /// <summary>
        /// The name, material, width, line type and joins are ignored here, though Vectrosity uses
        /// them to build the line.
        /// </summary>
        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
        {
            points3 = points;
            maxDrawIndex = points.Length - 1;
        }

        public Vector3[] points3 { get; private set; }
        public int minDrawIndex { get; set; }
        public int maxDrawIndex { get; set; }
        public string endCap { get; set; }
        public Color color { get; set; } = Color.white;

        public static void SetCamera(Camera camera)
        {
            camera3D = camera;
        }

        public void ZeroPoints()
        {
            ZeroPoints(0);
        }

        public void ZeroPoints(int startIndex)
        {
            for (int i = startIndex; i < points3.Length; i++)
            {
                points3[i] = Vector3.zero;
            }
        }

        public void SetColor(Color color)
        {
            this.color = color;
        }

        public void Draw3D()
        {
        }
    }
}
