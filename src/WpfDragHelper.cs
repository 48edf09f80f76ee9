/*
 * Lets a WPF window take files dropped from the shell and hands their paths to listeners. AddHook
 * opens the window's message filter to the drop messages, registers the window for drops and hooks
 * its window procedure. WndProc then fills DropFilePaths from each drop and raises DragDrop.
 * HwndSource must be set before AddHook runs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Interop;

namespace OFD_Prisabex
{
    /// <summary>
    /// Shell file drops (WM_DROPFILES) on a window. They also reach a window that runs
    /// elevated, where the message filter would otherwise keep a drop from Explorer out.
    /// </summary>
    public class WpfDragHelper
    {
        private const int WM_DROPFILES = 0x0233;
        private const int WM_COPYDATA = 0x004A;
        private const int WM_COPYGLOBALDATA = 0x0049;
        private const uint MSGFLT_ALLOW = 1;

        /// <summary>
        /// AddHook reads Handle from this at once, so a null source throws there.
        /// </summary>
        public HwndSource HwndSource { get; set; }

        /// <summary>
        /// 拖入的文件路径
        /// </summary>
        public List<string> DropFilePaths { get; } = new List<string>();

        /// <summary>
        /// Raised once DropFilePaths holds the whole drop; the next drop clears the list again.
        /// </summary>
        public event EventHandler DragDrop;

        public void AddHook()
        {
            IntPtr hwnd = HwndSource.Handle;
            // The change applies to this window only; the zero pointer means no extended result is
            // asked for.
            ChangeWindowMessageFilterEx(hwnd, WM_DROPFILES, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(hwnd, WM_COPYDATA, MSGFLT_ALLOW, IntPtr.Zero);
            ChangeWindowMessageFilterEx(hwnd, WM_COPYGLOBALDATA, MSGFLT_ALLOW, IntPtr.Zero);
            DragAcceptFiles(hwnd, true);
            // The page adds the hook each time it loads; one hook is kept.
            HwndSource.RemoveHook(WndProc);
            HwndSource.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DROPFILES)
            {
                DropFilePaths.Clear();
                // Index 0xFFFFFFFF makes DragQueryFile return the number of dropped files, not a
                // path.
                uint count = DragQueryFile(wParam, 0xFFFFFFFF, null, 0);
                for (uint i = 0; i < count; i++)
                {
                    // With a null buffer the call gives the path's length without its terminating
                    // null, hence the extra character.
                    StringBuilder path = new StringBuilder((int)DragQueryFile(wParam, i, null, 0) + 1);
                    DragQueryFile(wParam, i, path, (uint)path.Capacity);
                    DropFilePaths.Add(path.ToString());
                }
                // Frees the drop handle, so it must follow the last DragQueryFile on wParam.
                DragFinish(wParam);
                DragDrop?.Invoke(this, EventArgs.Empty);
                handled = true;
            }
            // Other messages leave handled false, so WPF still processes them and this zero is not
            // used.
            return IntPtr.Zero;
        }

        [DllImport("shell32.dll")]
        private static extern void DragAcceptFiles(IntPtr hwnd, bool accept);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern uint DragQueryFile(IntPtr hDrop, uint index, StringBuilder file, uint length);

        [DllImport("shell32.dll")]
        private static extern void DragFinish(IntPtr hDrop);

        [DllImport("user32.dll")]
        private static extern bool ChangeWindowMessageFilterEx(IntPtr hwnd, uint message, uint action, IntPtr changeFilterStruct);
    }
}
