using System.Collections;

namespace Zenmevel.Core.Extensions
{
    internal static class BitArrayExtensions
    {
        // Sets the bits [start, start + count) to value.
        public static void SetAll(this BitArray bits, int start, int count, bool value)
        {
            for (int i = start; i < start + count; i++)
                bits[i] = value;
        }
    }
}
