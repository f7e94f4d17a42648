/*
 * Holds a width and height pair, set at construction and freely changeable afterward.
 */
namespace MelmeNix.LiveVideo
{
	public class WELSAVOImageSize
	{
		public int Width { get; set; }

		public int Height { get; set; }

		public WELSAVOImageSize(int width, int height)
		{
			Width = width;
			Height = height;
		}
	}
}
