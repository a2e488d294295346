// Lets init-only setters compile on .NET Framework 4.8, which does not define this marker type.
namespace System.Runtime.CompilerServices
{
    internal static class IsExternalInit
    {
    }
}
