using System;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Menus.Models
{
    [Serializable]
    [ExtraJsonInfo(TypeName = "Separator")]
    public class SeparatorMenuItem : IMenuItem
    {
        public Guid Id { get; set; }

        public IMenuItem DeepCopy()
        {
            return (IMenuItem) MemberwiseClone();
        }
    }
}
