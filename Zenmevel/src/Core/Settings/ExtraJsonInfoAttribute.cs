using System;

namespace Zenmevel.Core.Settings
{
    /// <summary>
    /// The short type tag that <see cref="TypeTaggedJsonConverter{T}"/> writes for a class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ExtraJsonInfoAttribute : Attribute
    {
        public string TypeName { get; set; }
    }
}
