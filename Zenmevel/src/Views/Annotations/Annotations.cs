/*
 * Declares marker attributes that take no arguments and hold no data or behaviour. Each
 * AttributeUsage only limits which kinds of declarations that attribute may be placed on.
 */
using System;
using System.Windows;

namespace Zenmevel.Views.Annotations {
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate | AttributeTargets.GenericParameter)]
    public sealed class CanBeNullAttribute : System.Attribute {
        public CanBeNullAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate | AttributeTargets.GenericParameter)]
    public sealed class NotNullAttribute : System.Attribute {
        public NotNullAttribute() { }
    }

    /// <summary>
    /// The two Item attributes accept fewer targets than the two above: methods, properties,
    /// fields, parameters and delegates, but not classes, interfaces, events or generic parameters.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class ItemNotNullAttribute : System.Attribute {
        public ItemNotNullAttribute() { }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate)]
    public sealed class ItemCanBeNullAttribute : System.Attribute {
        public ItemCanBeNullAttribute() { }
    }

    /// <summary>
    /// Accepted on parameters alone, which makes it the narrowest target list in this group.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class StructuredMessageTemplateAttribute : System.Attribute {
        public StructuredMessageTemplateAttribute() { }
    }
}
