using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using JsonArray = System.Collections.Generic.IEnumerable<System.Text.Json.JsonElement>;
using Any = System.Object;
using DependencyProperty = System.Windows.DependencyProperty;

#nullable disable
namespace Misavo;

/// <summary>One WebView2 environment for the app, every view reuses it.</summary>
internal static class WebViews
{
    /// <summary>
    /// Cached as the task itself, so callers arriving before creation finishes share one
    /// CreateAsync.
    /// </summary>
    static Task<CoreWebView2Environment> environment;

    /// <summary>The shared environment, created on first use.</summary>
    public static Task<CoreWebView2Environment> Environment =>
        environment ??= CoreWebView2Environment.CreateAsync(null, AppPaths.WebView);

    /// <summary>The installed runtime's version, or null when there is none.</summary>
    public static string RuntimeVersion
    {
        get
        {
            // A missing runtime makes this throw, so it's turned into null here.
            try { return CoreWebView2Environment.GetAvailableBrowserVersionString(); }
            catch { return null; }
        }
    }

    /// <summary>Wait for the runtime, and the view is usable after that.</summary>
    public static async Task<CoreWebView2> Initialize(WebView2 view)
    {
        // The user data folder must exist before the environment is created from it.
        Directory.CreateDirectory(AppPaths.WebView);
        await view.EnsureCoreWebView2Async(await Environment);
        return view.CoreWebView2;
    }
}

/// <summary>
/// A WebView2 in its own borderless, owned window, kept over the screen area of a placeholder element.
/// </summary>
internal sealed class HostedWebView
{
    /// <summary>The hosted view.</summary>
    public readonly WebView2 View = new() { DefaultBackgroundColor = System.Drawing.Color.FromArgb(255, 8, 4, 26) };
    readonly FrameworkElement placeholder;
    readonly Window host;
    bool closed, shown, wanted = true, rendering;
    RECT last;

    [StructLayout(LayoutKind.Sequential)]
    struct RECT { public int Left, Top, Right, Bottom; }
    const uint SwpNoZOrder = 0x0004, SwpNoActivate = 0x0010, SwpShowWindow = 0x0040;
    [DllImport("user32.dll", SetLastError = true)]
    static extern bool SetWindowPos(nint window, nint insertAfter, int x, int y, int width, int height, uint flags);

    /// <summary>Track where that display is, and follow the parent.</summary>
    public HostedWebView(FrameworkElement placeholder)
    {
        this.placeholder = placeholder;
        // Off screen and out of the taskbar and alt tab until it's placed.
        host = new()
        {
            WindowStyle = WindowStyle.None,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            ShowActivated = false,
            Background = new SolidColorBrush(Theme.Void),
            Content = View,
            Width = 1,
            Height = 1,
            Left = -10000,
            Top = -10000
        };
        // The placeholder can be loaded and unloaded several times, each load re-attaching.
        placeholder.Loaded += (_, _) => Attach();
        placeholder.Unloaded += (_, _) => Hide();
        // Covers a placeholder that's already loaded, whose Loaded event won't fire again.
        if (placeholder.IsLoaded) Attach();
    }

    /// <summary>Whether the view should be shown at all.</summary>
    public bool Wanted { set { wanted = value; Sync(); } }

    /// <summary>The view's core, once it's initialised.</summary>
    public Task<CoreWebView2> Ready() => WebViews.Initialize(View);

    /// <summary>Own the view, and follow the parent from here on.</summary>
    void Attach()
    {
        if (closed) return;
        Window parent = Window.GetWindow(placeholder);
        // Ownership keeps the host above the parent and minimised with it; the state handler is
        // added only when the owner changes.
        if (parent is not null && host.Owner != parent)
        {
            host.Owner = parent;
            parent.StateChanged += (_, _) => Sync();
        }
        // Every frame re-syncs, catching moves of the parent and layout shifts of the placeholder.
        CompositionTargetRendering(true);
        Sync();
    }

    /// <summary>Follow the layout, since a window move doesn't fire on this window.</summary>
    void CompositionTargetRendering(bool on)
    {
        // Keeps the handler from being added twice.
        if (on == rendering) return;
        rendering = on;
        if (on) CompositionTarget.Rendering += OnRendering; else CompositionTarget.Rendering -= OnRendering;
    }

    void OnRendering(object sender, EventArgs e) => Sync();

    /// <summary>Place the host window over the placeholder, or hide it when the placeholder can't be seen.</summary>
    void Sync()
    {
        if (closed) return;
        if (host.Owner is not Window owner
            || !wanted
            || !owner.IsVisible
            || owner.WindowState == WindowState.Minimized
            || !placeholder.IsVisible
            || PresentationSource.FromVisual(placeholder) is null
            || placeholder.ActualWidth <= 1
            || placeholder.ActualHeight <= 1)
        {
            Hide();
            return;
        }
        Point topLeft, bottomRight;
        try
        {
            // PointToScreen throws when the visual isn't connected to a presentation source,
            // handled below.
            topLeft = placeholder.PointToScreen(new(0, 0));
            bottomRight = placeholder.PointToScreen(new(placeholder.ActualWidth, placeholder.ActualHeight));
        }
        catch (InvalidOperationException)
        {
            Hide();
            return;
        }
        // Min and Max keep the rectangle ordered even when a transform flips the corners.
        var bounds = new RECT
        {
            Left = (int)Math.Round(Math.Min(topLeft.X, bottomRight.X)),
            Top = (int)Math.Round(Math.Min(topLeft.Y, bottomRight.Y)),
            Right = (int)Math.Round(Math.Max(topLeft.X, bottomRight.X)),
            Bottom = (int)Math.Round(Math.Max(topLeft.Y, bottomRight.Y))
        };
        if (!shown)
        {
            host.Show();
            shown = true;
            // Reset on show, so the first placement after a hide always reaches SetWindowPos.
            last = default;
        }
        // Skips the native call on the many frames where nothing moved.
        if (bounds.Equals(last)) return;
        last = bounds;
        // Positions in screen pixels without changing z order or taking focus from the parent.
        SetWindowPos(new WindowInteropHelper(host).Handle, IntPtr.Zero, bounds.Left, bounds.Top, bounds.Right - bounds.Left, bounds.Bottom - bounds.Top, SwpNoZOrder | SwpNoActivate | SwpShowWindow);
    }

    /// <summary>Hide the host window.</summary>
    void Hide()
    {
        if (!shown) return;
        shown = false;
        host.Hide();
    }

    /// <summary>Tidy up, MUST be before the client closes, since the host window is owned by it.</summary>
    public void Close()
    {
        if (closed) return;
        // Set first, so Sync, Attach and events arriving during teardown do nothing.
        closed = true;
        // Unhooked before the view is disposed, so no frame syncs a window being closed.
        CompositionTargetRendering(false);
        try { View.Dispose(); } catch { }
        host.Close();
    }
}
