// Stand-in for Unity's Camera: Render fills the target texture with the background colour; orthographic ScreenToWorldPoint.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public RenderTexture targetTexture { get; set; }
        public Color backgroundColor { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// Only fills the target with backgroundColor; unlike Unity, no objects are drawn.
        /// </summary>
        public void Render()
        {
            if (targetTexture != null)
            {
                System.Array.Fill(targetTexture.pixels, backgroundColor);
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float k = 2 * orthographicSize / Screen.height;
            return new Vector3(p.x + (position.x - Screen.width / 2f) * k, p.y + (position.y - Screen.height / 2f) * k, p.z + position.z);
        }
    }
}
