/*
 * Typed access to two bitmaps in the assembly's embedded resources through one lazily made
 * ResourceManager.
 */
using System.Drawing;
using System.Globalization;
using System.Resources;

namespace TangramSendSMS.Properties
{
    /// <summary>
    /// 控件用到的图标（Resources.resx）
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // Created on first use without a lock, so concurrent first calls may each build
                // one, and the last assignment stays.
                if (resourceMan == null)
                    resourceMan = new ResourceManager("TangramSendSMS.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// While this is null, lookups use the current UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static Bitmap dept
        {
            get { return (Bitmap)ResourceManager.GetObject("dept", Culture); }
        }

        internal static Bitmap sip
        {
            get { return (Bitmap)ResourceManager.GetObject("sip", Culture); }
        }
    }
}
