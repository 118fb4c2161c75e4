/*
 * Returns a new texture, in the source's format and without mipmaps, whose pixels are the source's
 * pixels multiplied channel by channel with color. The source must be CPU-readable.
 */
using UnityEngine;

namespace SoltaVex.Core
{
	public static class Texture2DExtensions
	{
		public static Texture2D MultiplyWithColor(this Texture2D self, Color color)
		{
			Texture2D newTexture = new Texture2D(self.width, self.height, self.format, false);
			Color[] resultPixels = self.GetPixels();
			for (int i = 0; i < resultPixels.Length; i++)
			{
				resultPixels[i] = new Color(resultPixels[i].r * color.r, resultPixels[i].g * color.g, resultPixels[i].b * color.b, resultPixels[i].a * color.a);
			}
			newTexture.SetPixels(resultPixels);
			newTexture.Apply();

			return newTexture;
		}
	}
}
