/*
 * Serializable menu item naming a built-in command type, with a typed id. DeepCopy returns a
 * memberwise clone.
 */
using System;
using Zenmevel.Core.Commands;
using Zenmevel.Core.Settings;

namespace Zenmevel.Core.Menus.Models
{
    [Serializable]
    [ExtraJsonInfo(TypeName = "BuiltinCommand")]
    public class BuiltinCommandMenuItem : IMenuItem
    {
        public Guid Id { get; set; }
        public BuiltinCommandType CommandType { get; set; }

        public IMenuItem DeepCopy()
        {
            return (IMenuItem) MemberwiseClone();
        }
    }
}
