using System;
using System.Drawing;

namespace Zenmevel.Views.Forms
{
    /// <summary>
    /// Pairs an Image with a native handle in two public, mutable fields.
    /// </summary>
    class IconImage
    {
        public Image image;
        /// <summary>
        /// Holds IntPtr.Zero until a handle is assigned.
        /// </summary>
        public IntPtr handle = IntPtr.Zero;
    }
}
