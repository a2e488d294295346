using System.Runtime.InteropServices;
using Zenmevel.Core.Hook;

namespace Zenmevel.Core;

internal class HookMessageWrapper
{
	private bool handled;

	private bool blocked;

	private readonly ListHookMessage message;

	public bool Handled
	{
		get
		{
			return handled;
		}
		set
		{
			handled = value;
		}
	}

	public bool Blocked
	{
		get
		{
			return blocked;
		}
		set
		{
			blocked = value;
		}
	}

	public ListHookMessage Message => message;

	public HookMessageWrapper(nint lParam)
	{
		message = Marshal.PtrToStructure<ListHookMessage>(lParam);
	}
}
