/*
 * Holds two separate helpers that both read the work area of the monitor holding the window.
 * FitLauncher gets the work area from Windows Forms in device pixels and converts it to WPF units.
 * It then caps the window's size at that area and centres the window in it. Available asks Win32
 * for the nearest monitor's work area and subtracts the frame thickness at the window's DPI,
 * giving a client size in device pixels. Both helpers read WindowInteropHelper.Handle, which stays
 * zero until the window's native handle has been created.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using Rectangle = System.Drawing.Rectangle;
using WinFormsScreen = System.Windows.Forms.Screen;

namespace Talvario.Launcher.App;

/// <summary>
/// Keeps a borderless window inside the usable area of the current monitor.
/// </summary>
internal static class WindowWorkArea
{
    private const uint MonitorDefaultToNearest = 2;
    private const uint OverlappedWindowStyle = 0x00CF0000;

    [DllImport("user32.dll")]
    private static extern IntPtr MonitorFromWindow(IntPtr window, uint flags);

    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern bool GetMonitorInfo(IntPtr monitor, ref MonitorInfo info);

    [DllImport("user32.dll")]
    private static extern uint GetDpiForWindow(IntPtr window);

    [DllImport("user32.dll")]
    private static extern bool AdjustWindowRectExForDpi(ref Rect rect,
        uint style,
        bool menu,
        uint exStyle,
        uint dpi);

    /// <summary>
    /// Converts the System.Windows.Forms work area from device pixels to WPF logical pixels
    /// and centres the window inside it.
    /// </summary>
    public static void FitLauncher(Window window) {
        IntPtr handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        Rectangle area = WinFormsScreen.FromHandle(handle).WorkingArea;

        // With no presentation source the identity matrix is used, so device pixels pass through
        // unscaled. At 150% scaling the matrix divides by 1.5, so a 2560-pixel-wide area becomes
        // about 1706.67 units.
        Matrix deviceToDip = PresentationSource.FromVisual(window)
            ?.CompositionTarget?.TransformFromDevice ?? Matrix.Identity;
        Point topLeft = deviceToDip.Transform(new Point(area.Left, area.Top));
        Point bottomRight = deviceToDip.Transform(new Point(area.Right, area.Bottom));
        double workWidth = bottomRight.X - topLeft.X;
        double workHeight = bottomRight.Y - topLeft.Y;

        // For a 1706.67-unit width, MinWidth is 900, Width is 1200 and Left is topLeft.X plus
        // 253.33. For an 800-unit width, all three values become 800 and Left equals topLeft.X.
        window.MinWidth = Math.Min(900, workWidth);
        window.MinHeight = Math.Min(650, workHeight);
        window.Width = Math.Min(1200, workWidth);
        window.Height = Math.Min(850, workHeight);
        window.Left = topLeft.X + (workWidth - window.Width) / 2;
        window.Top = topLeft.Y + (workHeight - window.Height) / 2;
    }

    /// <summary>
    /// Returns the client area inside the current monitor's work area.
    /// Borders are measured as for an overlapped window with caption and sizing frame.
    /// </summary>
    public static (int Width, int Height) Available(Window window) {
        IntPtr handle = new System.Windows.Interop.WindowInteropHelper(window).Handle;
        IntPtr monitor = MonitorFromWindow(handle, MonitorDefaultToNearest);
        MonitorInfo info = new() { Size = Marshal.SizeOf<MonitorInfo>() };
        if (!GetMonitorInfo(monitor, ref info))
            throw new InvalidOperationException("Unable to determine the screen work area.");

        // The zero rectangle is grown outward by the frame, so Right minus Left becomes the total
        // horizontal border and Bottom minus Top the total vertical border.
        Rect border = default;
        uint dpi = GetDpiForWindow(handle);
        // A DPI of zero is replaced with 96 before the border is measured.
        if (!AdjustWindowRectExForDpi(ref border, OverlappedWindowStyle, false, 0, dpi == 0 ? 96 : dpi))
            throw new InvalidOperationException("Unable to determine the window border size.");

        // Unlike FitLauncher, this result stays in device pixels.
        return (info.Work.Right - info.Work.Left - (border.Right - border.Left),
                info.Work.Bottom - info.Work.Top - (border.Bottom - border.Top));
    }

    /// <summary>
    /// Sequential layout keeps this struct laid out like the native rectangle, so the field order
    /// must not change.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct Rect
    {
        public int Left, Top, Right, Bottom;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct MonitorInfo
    {
        public int Size;
        public Rect Monitor;
        public Rect Work;
        public int Flags;
    }
}
