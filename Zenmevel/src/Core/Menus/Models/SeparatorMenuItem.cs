/*
 * Separator menu item with only a fresh Guid id. A memberwise clone yields an independent copy.
 */
using System;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Menus.Models
{
    [Serializable]
    [ExtraJsonInfo(TypeName = "Separator")]
    public class SeparatorMenuItem : IMenuItem
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public IMenuItem DeepCopy()
        {
            return (IMenuItem) MemberwiseClone();
        }
    }
}
