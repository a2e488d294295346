using System;
using System.IO;
using System.Windows.Media.Imaging;
using Zenmevel.Core.WebSearch;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.SavedImage
{
	// An image file; a path starting with WebSearchHelper.ImageFilePrefix lies in the user's images folder.
	[global::System.Serializable]
	public class PathSavedImage : ISavedImage
	{
		public string Path { get; set; }

		public IIcon Load()
		{
			var path = WebSearchHelper.ResolveImagePath(Path);
			if (path == null || !File.Exists(path))
				return null;

			var image = new BitmapImage();
			image.BeginInit();
			image.CacheOption = BitmapCacheOption.OnLoad;
			image.UriSource = new Uri(path);
			image.EndInit();
			image.Freeze();
			return new ImageIcon(image);
		}
	}
}
