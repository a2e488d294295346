/*
 * Defines two internal attribute classes in framework namespaces: a marker attribute for classes,
 * structs, delegates, enums and interfaces, and a module-level attribute that stores its
 * constructor's integer in Version.
 */
namespace Microsoft.CodeAnalysis {
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Delegate |
                    AttributeTargets.Enum | AttributeTargets.Interface)]
    internal sealed class EmbeddedAttribute : Attribute { }
}

namespace System.Runtime.CompilerServices {
    /// <summary>
    /// Only one may be applied per module, and it is not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed class RefSafetyRulesAttribute : Attribute {
        public readonly int Version;

        public RefSafetyRulesAttribute(int i) {
            Version = i;
        }
    }
}
