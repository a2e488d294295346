using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Zenmevel.Core;

internal class LogicalStringComparer : IComparer<string>
{
	[DllImport("shlwapi.dll", EntryPoint = "StrCmpLogicalW", CharSet = CharSet.Unicode, ExactSpelling = true)]
	private static extern int StrCmpLogical(string psz1, string psz2);

	public int Compare(string x, string y)
	{
		return StrCmpLogical(x, y);
	}
}
