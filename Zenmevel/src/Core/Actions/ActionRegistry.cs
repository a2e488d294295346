using System;
using System.Collections.Generic;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Actions
{
    /// <summary>
    /// The user's actions: commands run on a chosen result in action mode, in the file search
    /// window and by hotkey. Saved as the "Actions" section.
    /// </summary>
    internal class ActionRegistry : ItemListSetting<ICommandItem>
    {
        public ActionRegistry()
            : base("Actions", new DefaultItemsList<ICommandItem, Guid>(() => new List<ICommandItem>(), item => item.Id,
                new[] { typeof(BuiltinCommand), typeof(CustomCommand) }, false))
        {
        }

        public List<ICommandItem> Actions => Items.Items;
    }
}
