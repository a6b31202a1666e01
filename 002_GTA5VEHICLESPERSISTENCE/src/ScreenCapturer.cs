using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace GTA5_VEHICLES_PERSISTENCE
{
    public class ScreenCapturer
    {
        private static string _save_capture_path;

        [DllImport("user32.dll")]
        static extern bool GetClientRect(IntPtr hWnd, out Rectangle lpRect);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        [DllImport("user32.dll")]
        static extern bool ClientToScreen(IntPtr hWnd, ref System.Drawing.Point lpPoint);

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;        // x position of upper-left corner
            public int Top;         // y position of upper-left corner
            public int Right;       // x position of lower-right corner
            public int Bottom;      // y position of lower-right corner
        }

        static ScreenCapturer()
        {
            // All thumbnails are stored in that directory
            _save_capture_path = Environment.CurrentDirectory + @"\scripts\VehiclesPersistence\Thumbnails";
        }

        public static void CaptureGameScreen(string p_file_name_with_extension)
        {
            // Only the first process named Gta5 is captured; if none is running, nothing is saved.
            Process[] processes = Process.GetProcessesByName("Gta5");
            Process gta_process = processes.Length > 0 ? processes[0] : null;
            if (gta_process != null)
            {
                IntPtr hwnd = gta_process.MainWindowHandle;

                Rectangle rect = new Rectangle();
                RECT rct = new RECT();

                GetWindowRect(hwnd, out rct);
                // The client rectangle always starts at 0,0, so only its width and height are
                // used, for the bitmap size and the copy size.
                GetClientRect(hwnd, out rect);

                using (Bitmap CapturedBitmap = new Bitmap(rect.Width, rect.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(CapturedBitmap))
                    {
                        // The client rectangle gives only the size, so the screen origin is the
                        // client area's top-left corner, past any border and title bar the window has.
                        System.Drawing.Point origin = new System.Drawing.Point(0, 0);
                        ClientToScreen(hwnd, ref origin);
                        g.CopyFromScreen(origin, new System.Drawing.Point(0, 0), rect.Size);

                        // The preview is always scaled to 220 by 140, whatever the window's aspect
                        // ratio.
                        using (Image imagem_to_save = CapturedBitmap.GetThumbnailImage(220, 140, null, IntPtr.Zero))
                        {
                            // This directory is not created here, so it must already exist before
                            // saving.
                            imagem_to_save.Save(_save_capture_path + String.Format(@"\{0}", p_file_name_with_extension), ImageFormat.Png);
                        }
                    }
                }
            }
        }
    }
}
