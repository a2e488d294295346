#pragma warning disable CS1591
#pragma warning disable CS8019

#region

using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;
using static StringResources;

#endregion

namespace Zenmevel
{
    [GeneratedCode("PropertyChanged.Fody", "4.1.0.0")]
    [DebuggerNonUserCode]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal static class PropertyChangedArgsCache
    {
        internal static readonly PropertyChangedEventArgs PropertyChangedArgs = new(GetString(22181));
    }
}
