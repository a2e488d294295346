using System;

namespace Zenmevel.Core;

/// <summary>A shell item read from a folder: an enumerated child's relative PIDL, or a folder's own PIDL.</summary>
internal class FolderSource : ShellItem
{
	public FolderSource(IntPtr pidl) : base(pidl)
	{
	}

	public IntPtr Head() => PIDL();
}
