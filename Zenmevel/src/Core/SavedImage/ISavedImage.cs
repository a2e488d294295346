using Zenmevel.Views.Icons;

namespace Zenmevel.Core.SavedImage
{
	// An image kept in the settings (a website's icon); Load turns it into an icon, or null.
	public interface ISavedImage
	{
		IIcon Load();
	}
}
