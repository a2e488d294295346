/*
 * Menu item referring to a custom command by its Guid. Both properties are Guid values, so the
 * memberwise clone shares nothing with the original.
 */
using System;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Menus.Models
{
    [Serializable]
    [ExtraJsonInfo(TypeName = "CustomCommand")]
    public class CustomCommandMenuItem : IMenuItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public Guid CustomCommandId { get; set; }

        public IMenuItem DeepCopy()
        {
            return (IMenuItem) MemberwiseClone();
        }
    }
}
