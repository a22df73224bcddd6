// Stand-in for the TextureScale helper script: Bilinear resamples a texture's pixels in place.
using UnityEngine;

public static class TextureScale
{
    public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
    {
        Color[] src = tex.GetPixels(), dst = new Color[newWidth * newHeight];
        int w = tex.width, h = tex.height;
        float rx = newWidth > 1 ? (w - 1f) / (newWidth - 1) : 0f, ry = newHeight > 1 ? (h - 1f) / (newHeight - 1) : 0f;
        for (int y = 0; y < newHeight; y++)
        {
            for (int x = 0; x < newWidth; x++)
            {
                float fx = x * rx, fy = y * ry;
                int x0 = (int)fx, y0 = (int)fy, x1 = Mathf.Min(x0 + 1, w - 1), y1 = Mathf.Min(y0 + 1, h - 1);
                dst[y * newWidth + x] = Lerp(Lerp(src[y0 * w + x0], src[y0 * w + x1], fx - x0), Lerp(src[y1 * w + x0], src[y1 * w + x1], fx - x0), fy - y0);
            }
        }
        tex.Resize(newWidth, newHeight);
        tex.SetPixels(dst);
        tex.Apply();
    }

    static Color Lerp(Color a, Color b, float t)
    {
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }
}
