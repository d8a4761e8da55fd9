/*
 * Gets the small icon the Windows shell shows for a file path as a managed Icon. GetSmallIcon
 * fills an SHFILEINFO through SHGetFileInfo, copies the icon from the returned handle, then frees
 * that native handle with DestroyIcon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DS4Library
{
    /// <summary>
    /// Icons the Windows shell shows for files. Windows only.
    /// </summary>
    public static class ShellIcon
    {
        /// <summary>
        /// Sequential Unicode layout with fixed-size strings lets the struct marshal as the shell's
        /// file info record, whose size goes in as cbFileInfo.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        const uint SHGFI_ICON = 0x100;
        const uint SHGFI_SMALLICON = 0x1;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The shell's small icon for the file, or null when the shell gives none.
        /// </summary>
        public static Icon GetSmallIcon(string path)
        {
            var info = new SHFILEINFO();
            SHGetFileInfo(path, 0, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON);
            if (info.hIcon == IntPtr.Zero) return null;
            // Icon.FromHandle does not own the handle, so Clone makes an icon that stays usable
            // after DestroyIcon frees the handle below.
            var icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
