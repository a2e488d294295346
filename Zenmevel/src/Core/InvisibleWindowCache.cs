/*
 * Keeps a set of window handles and prunes it down to those Win32.IsWindowVisible still reports as
 * visible.
 */
using Zenmevel.Interop;
using System.Collections.Generic;

namespace Zenmevel.Core
{
    internal class InvisibleWindowCache
    {
        readonly int maxCount;
        readonly HashSet<nint> hwndSet = new HashSet<nint>();

        public InvisibleWindowCache(int maxCount = 512)
        {
            this.maxCount = maxCount;
        }

        public void Track(nint hWnd)
        {
            hwndSet.Add(hWnd);

            // Prunes whenever the size is a multiple of maxCount, such as 512 or 1024 by default;
            // adding a duplicate at that size prunes again.
            if (hwndSet.Count % maxCount == 0)
                Prune();
        }

        public bool Contains(nint hwndWnd)
        {
            return hwndSet.Contains(hwndWnd);
        }

        public void Prune()
        {
            hwndSet.RemoveWhere(hWnd => !Win32.IsWindowVisible(hWnd));
        }

        public void Clear()
        {
            hwndSet.Clear();
        }
    }
}
