using System;
using System.Threading.Tasks;

namespace Zenmevel.Core.Extension;

/// <summary>A search item that runs an action of an extension when executed.</summary>
internal interface IActionItem
{
    Func<Task> Action { get; }
}
