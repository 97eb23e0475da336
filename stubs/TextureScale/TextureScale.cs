// Stand-in for the community script TextureScale (library not available): resizes a Texture2D in place,
// each new pixel interpolated bilinearly from the four source pixels around it.
using UnityEngine;

public class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int width = tex.width;
		int height = tex.height;
		Color[] source = tex.GetPixels();
		Color[] result = new Color[newWidth * newHeight];

		// Maps the corners onto the corners: new pixel i sits at source i * (width-1)/(newWidth-1).
		float ratioX = newWidth > 1 ? (width - 1) / (float)(newWidth - 1) : 0f;
		float ratioY = newHeight > 1 ? (height - 1) / (float)(newHeight - 1) : 0f;

		for (int y = 0; y < newHeight; y++)
		{
			float sy = y * ratioY;
			int y0 = (int)sy;
			int y1 = Mathf.Min(y0 + 1, height - 1);
			float fy = sy - y0;
			for (int x = 0; x < newWidth; x++)
			{
				float sx = x * ratioX;
				int x0 = (int)sx;
				int x1 = Mathf.Min(x0 + 1, width - 1);
				float fx = sx - x0;
				Color bottom = Color.Lerp(source[y0 * width + x0], source[y0 * width + x1], fx);
				Color top = Color.Lerp(source[y1 * width + x0], source[y1 * width + x1], fx);
				result[y * newWidth + x] = Color.Lerp(bottom, top, fy);
			}
		}

		tex.Reinitialize(newWidth, newHeight);
		tex.SetPixels(result);
		tex.Apply();
	}
}
