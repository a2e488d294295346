namespace Zenmevel.Core;

internal class ShellItem : ShellItemBase
{
	public ShellItem(nint pidl)
	{
		SetPidl(pidl);
	}
}
