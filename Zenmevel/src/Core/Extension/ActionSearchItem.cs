/*
 * Search item implementing IActionItem whose settable properties hold a title, subtitle, icon,
 * primary verb and an asynchronous action delegate.
 */
using System;
using System.Threading.Tasks;
using Zenmevel.Core.Search;
using Zenmevel.Views.Icons;

namespace Zenmevel.Core.Extension;

internal class ActionSearchItem : SearchItemBase,
    IActionItem
{
    public string Title { get; set; }
    public string Subtitle { get; set; }
    public IIcon Icon { get; set; }
    public string PrimaryVerb { get; set; }
    public Func<Task> Action { get; set; }
}
