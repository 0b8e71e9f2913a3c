/*
 * Runs a hidden wait form on its own STA background thread with its own message loop, driven by
 * code on other threads through shared static state. Callers raise and lower a busy count, post
 * text, color and owner position, or request a reset or stop. A 250 ms timer on the wait thread
 * polls that state and shows, hides, centers, recolors and relabels the form. Start must run first
 * and blocks until the form has loaded. A message filter added on the thread that called Start
 * discards keyboard and mouse-button input while the count is positive.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Shows a wait window on its own UI thread while the application is busy.
/// </summary>
internal static class WaitWindowManager
{
    /// <summary>
    /// An empty rectangle means no owner was given, and the form is then centered on the primary
    /// screen. The value is read only when the form is about to appear.
    /// </summary>
    private static Rectangle ownerBounds;
    private static Color pendingColor;
    private static volatile bool stopRequested = false;
    private static volatile bool resetRequested = false;
    private static volatile bool keepOnTop = false;
    private static Thread uiThread = null;
    private static readonly AutoResetEvent formLoaded = new AutoResetEvent(false);
    private static WaitForm waitForm = null;
    /// <summary>
    /// A nesting counter: each SetBusy(true) adds one and each SetBusy(false) removes one, so the
    /// form stays up until every caller has finished.
    /// </summary>
    private static int busyCount = 0;
    private static readonly object textLock = new object();
    private static string requestedText = string.Empty;
    private static string shownText = string.Empty;
    /// <summary>
    /// Together with shownWithText, records whether the form is visible and whether it had text
    /// when it appeared. SetText is ignored while the form is shown without text.
    /// </summary>
    private static bool isShown = false;
    private static bool shownWithText = false;
    private static readonly object colorLock = new object();
    private static bool colorPending = false;
    private static IMessageFilter messageFilter = null;

    public static string GetEmptyString()
    {
        return string.Empty;
    }

    /// <summary>
    /// Calls to these methods are dropped from the build unless the symbol is defined.
    /// </summary>
    [Conditional("_REPORT_WAITWINDOW")]
    public static void ReportWaitStart()
    {
    }

    [Conditional("_REPORT_WAITWINDOW")]
    public static void ReportWaitEnd()
    {
    }

    public static void Start(Form owner, bool topMost)
    {
        // Only the first call has any effect. uiThread is never cleared, so later calls return at
        // once, even after Stop.
        if (uiThread != null)
            return;
        if (owner != null)
            ownerBounds = owner.Bounds;
        keepOnTop = topMost;
        // The filter is added once and never removed. It acts on the message loop of the calling
        // thread, so input is blocked there, not on the wait thread.
        if (Volatile.Read(ref messageFilter) == null)
        {
            messageFilter = new BusyMessageFilter();
            Application.AddMessageFilter(messageFilter);
        }
        uiThread = new Thread(RunWaitWindow);
        // The thread is background so it does not keep the process alive, and STA because a form
        // and its message loop need a single-threaded apartment.
        uiThread.IsBackground = true;
        uiThread.SetApartmentState(ApartmentState.STA);
        uiThread.Start();
        // Returns only after the Load handler hides the form and signals, so waitForm exists
        // before any other call uses it.
        formLoaded.WaitOne();
    }

    public static bool IsActive()
    {
        return busyCount > 0;
    }

    public static void SetBusy(bool busy)
    {
        if (busy)
        {
            Interlocked.Increment(ref busyCount);
            return;
        }
        // An extra false, such as a decrement from 0 to -1, puts the count back to 0, so the next
        // true makes the form busy again.
        if (Interlocked.Decrement(ref busyCount) < 0)
            Interlocked.Exchange(ref busyCount, 0);
    }

    public static void SetText(string text)
    {
        string value = text;
        if (value == null)
            value = string.Empty;
        lock (textLock)
        {
            // Text requested after the form appeared without any is dropped until the form is
            // hidden.
            if (isShown && !shownWithText)
                return;
            requestedText = value;
        }
    }

    public static void SetColor(Color color)
    {
        lock (colorLock)
        {
            // Only the latest color is kept; the next tick applies it once and clears the flag.
            pendingColor = color;
            colorPending = true;
        }
    }

    public static void SetOwner(Form owner)
    {
        // A null owner keeps the previous bounds. New bounds take effect only the next time the
        // form is shown.
        if (owner != null)
            ownerBounds = owner.Bounds;
    }

    public static void Reset()
    {
        Interlocked.Exchange(ref busyCount, 0);
        // The flag makes the next tick hide the form, which must happen on the wait thread that
        // owns it.
        resetRequested = true;
        lock (textLock)
        {
            isShown = false;
            shownWithText = false;
            requestedText = string.Empty;
            shownText = string.Empty;
        }
    }

    public static void Stop()
    {
        // Join returns once a tick has closed the form and Application.Run has ended, so this call
        // can block for about one timer interval.
        stopRequested = true;
        if (Volatile.Read(ref uiThread) != null && uiThread.IsAlive)
            uiThread.Join();
    }

    private static void RunWaitWindow()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        waitForm = new WaitForm();
        waitForm.StartPosition = FormStartPosition.Manual;
        waitForm.Load += (sender, e) =>
        {
            // Application.Run shows its form, so Load hides it at once. The form becomes visible
            // only when a tick finds the count positive.
            waitForm.Hide();
            formLoaded.Set();
        };
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        // A WinForms timer ticks on the wait thread, so OnTick can touch the form directly.
        timer.Interval = 250;
        timer.Tick += (sender, e) => OnTick(timer);
        timer.Start();
        Application.Run(waitForm);
    }

    private static void OnTick(System.Windows.Forms.Timer timer)
    {
        // Checked first, so a stop takes priority over any pending show, color or text change.
        if (stopRequested)
        {
            timer.Stop();
            waitForm.Close();
            return;
        }

        if (resetRequested)
        {
            resetRequested = false;
            // Reset has already zeroed the count and the text state, so a SetBusy(true) or SetText
            // made between Reset and this tick is kept. The form shown before Reset is hidden
            // here; the code below shows it again at once if new work has begun.
            if (waitForm.Visible)
            {
                waitForm.TopMost = false;
                waitForm.Hide();
                waitForm.SetText(string.Empty);
            }
        }
        bool busy = busyCount > 0;

        Color color = Color.Empty;
        bool hasColor = false;
        lock (colorLock)
        {
            if (colorPending)
            {
                hasColor = true;
                color = pendingColor;
                colorPending = false;
            }
        }
        if (hasColor)
            waitForm.SetColor(color);

        // Text state is recorded at show time. For example, SetBusy(true) and SetText("Saving")
        // before a tick make the form appear with shownWithText true, and the text block below
        // then passes "Saving" to SetText.
        if (busy && !waitForm.Visible)
        {
            CenterWaitForm();
            waitForm.Show();
            if (keepOnTop != waitForm.TopMost)
                waitForm.TopMost = keepOnTop;
            lock (textLock)
            {
                isShown = true;
                shownWithText = requestedText.Length > 0;
            }
        }
        else if (!busy && waitForm.Visible)
        {
            waitForm.TopMost = false;
            waitForm.Hide();
            // The form's text and both text fields are cleared together, so the comparison below
            // finds nothing to update.
            waitForm.SetText(string.Empty);
            lock (textLock)
            {
                isShown = false;
                shownWithText = false;
                requestedText = string.Empty;
                shownText = string.Empty;
            }
        }

        string currentText;
        lock (textLock)
            currentText = requestedText;
        // Only a changed string is sent to the form, so unchanged text costs one ordinal
        // comparison per tick.
        if (!string.Equals(currentText, shownText, StringComparison.Ordinal))
        {
            shownText = currentText;
            waitForm.SetText(currentText);
        }

        if (busy)
        {
            // Repeated on every busy tick, together with restoring TopMost, while the form stays
            // visible.
            waitForm.BringToFrontAndRefresh();
            if (keepOnTop != waitForm.TopMost)
                waitForm.TopMost = keepOnTop;
        }
    }

    private static void CenterWaitForm()
    {
        if (waitForm == null || waitForm.IsDisposed)
            return;
        if (ownerBounds.IsEmpty)
        {
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            int screenX = workingArea.X + (workingArea.Width - waitForm.Width) / 2;
            int screenY = workingArea.Y + (workingArea.Height - waitForm.Height) / 2;
            waitForm.Location = new Point(screenX, screenY);
            return;
        }
        // Integer division centers the form on the owner. For example, owner X 100 and width 800
        // with a form 300 wide gives X = 100 + 250 = 350. A form larger than the owner lands left
        // of or above it.
        int ownerX = ownerBounds.X + (ownerBounds.Width - waitForm.Width) / 2;
        int ownerY = ownerBounds.Y + (ownerBounds.Height - waitForm.Height) / 2;
        waitForm.Location = new Point(ownerX, ownerY);
    }

    /// <summary>
    /// Swallows keyboard and mouse input while the wait window is busy.
    /// </summary>
    private sealed class BusyMessageFilter : IMessageFilter
    {
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_CHAR = 0x0102;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONDBLCLK = 0x0203;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_RBUTTONDBLCLK = 0x0206;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_MBUTTONDBLCLK = 0x0209;
        private const int WM_MOUSEWHEEL = 0x020A;

        public bool PreFilterMessage(ref Message m)
        {
            // Returning false passes the message on, so every message gets through while the count
            // is not positive.
            if (busyCount <= 0)
                return false;
            switch (m.Msg)
            {
                case WM_KEYDOWN:
                case WM_CHAR:
                case WM_SYSKEYDOWN:
                case WM_LBUTTONDOWN:
                case WM_LBUTTONDBLCLK:
                case WM_RBUTTONDOWN:
                case WM_RBUTTONDBLCLK:
                case WM_MBUTTONDOWN:
                case WM_MBUTTONDBLCLK:
                case WM_MOUSEWHEEL:
                    // Returning true discards the message. Key presses, characters, button
                    // presses, double clicks and wheel turns are blocked, while button releases
                    // and mouse moves still arrive.
                    return true;
                default:
                    return false;
            }
        }
    }
}
