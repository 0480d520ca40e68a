/*
 * Extension methods that load an icon or a bitmap from a file path, returning null when no file
 * exists there.
 */
using System.Drawing;
using System.IO;

namespace GalsaRio.OutlookLogics
{

	public static class StringExtensions
	{
		public static Icon ReadIcon(this string path)
		{
			return File.Exists(path) ? new Icon(path) : null;
		}

		public static Bitmap ReadBitmap(this string path)
		{
			return File.Exists(path) ? new Bitmap(path) : null;
		}
	}
}
