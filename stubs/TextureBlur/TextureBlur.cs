// Stand-in for the community script TextureBlur (library not available): FastBlur returns a blurred copy
// of a Texture2D, a box blur of the given radius run horizontally then vertically, iterations times.
using UnityEngine;

public class TextureBlur
{
	public Texture2D FastBlur(Texture2D image, int radius, int iterations)
	{
		int width = image.width;
		int height = image.height;
		Color[] pixels = image.GetPixels();
		for (int i = 0; i < iterations; i++)
		{
			pixels = BoxBlur(pixels, width, height, radius, 1, 0);
			pixels = BoxBlur(pixels, width, height, radius, 0, 1);
		}
		Texture2D blurred = new Texture2D(width, height);
		blurred.SetPixels(pixels);
		blurred.Apply();
		return blurred;
	}

	// Each pixel becomes the mean of the pixels within radius along (dx, dy), clipped at the edges.
	private static Color[] BoxBlur(Color[] source, int width, int height, int radius, int dx, int dy)
	{
		Color[] result = new Color[source.Length];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				Color sum = new Color(0f, 0f, 0f, 0f);
				int count = 0;
				for (int k = -radius; k <= radius; k++)
				{
					int sx = x + k * dx;
					int sy = y + k * dy;
					if (sx < 0 || sx >= width || sy < 0 || sy >= height)
						continue;
					sum += source[sy * width + sx];
					count++;
				}
				result[y * width + x] = sum / count;
			}
		}
		return result;
	}
}
