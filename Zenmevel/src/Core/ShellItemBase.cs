using System;

namespace Zenmevel.Core;

/// <summary>A shell item held by its absolute PIDL.</summary>
internal abstract class ShellItemBase
{
	private IntPtr pidl;

	protected void SetPidl(IntPtr value)
	{
		pidl = value;
	}

	public IntPtr PIDL() => pidl;
}
