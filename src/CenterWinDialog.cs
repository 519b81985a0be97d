/*
 * Centers a standard dialog box over an owner form. The constructor posts findDialog to the
 * owner's message queue, so the search runs later rather than inside the constructor. findDialog
 * enumerates the current thread's top-level windows through checkWindow, which moves the first
 * window of the dialog class and stops the enumeration. If no dialog is found, the search is
 * reposted up to 10 times in total. Dispose sets the counter negative so that any search still
 * queued does nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

internal class CenterWinDialog : IDisposable
{
    /// <summary>
    /// Callback shape for EnumThreadWindows; returning false stops the enumeration.
    /// </summary>
    private delegate bool EnumThreadWndProc(IntPtr hWnd, IntPtr lp);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool EnumThreadWindows(int tid, EnumThreadWndProc callback, IntPtr lp);

    [System.Runtime.InteropServices.DllImport("kernel32.dll")]
    private static extern int GetCurrentThreadId();

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern int GetClassName(IntPtr hWnd, System.Text.StringBuilder buffer, int buflen);

    private struct RECT { public int Left; public int Top; public int Right; public int Bottom; }
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool GetWindowRect(IntPtr hWnd, out RECT rc);

    [System.Runtime.InteropServices.DllImport("user32.dll")]
    private static extern bool MoveWindow(IntPtr hWnd, int x, int y, int w, int h, bool repaint);

    /// <summary>
    /// Counts reposted searches; -1 after Dispose makes findDialog return immediately.
    /// </summary>
    private int mTries = 0;
    private Form mOwner;

    public CenterWinDialog(Form owner)
    {
        mOwner = owner;
        // BeginInvoke runs findDialog on the owner's UI thread whenever its message loop next
        // pumps, so the dialog can exist by then.
        owner.BeginInvoke(new MethodInvoker(findDialog));
    }

    private void findDialog()
    {
        // Enumerate windows to find the message box
        if (mTries < 0)
        {
            return;
        }
        EnumThreadWndProc callback = new EnumThreadWndProc(checkWindow);
        // EnumThreadWindows returns true only when checkWindow returned true for every window,
        // meaning nothing was moved, so only then is another attempt queued.
        if (EnumThreadWindows(GetCurrentThreadId(), callback, IntPtr.Zero))
        {
            if (++mTries < 10)
            {
                mOwner.BeginInvoke(new MethodInvoker(findDialog));
            }
        }
    }

    bool checkWindow(IntPtr hWnd, IntPtr lp)
    {
        // Checks if <hWnd> is a dialog

        System.Text.StringBuilder sb = new System.Text.StringBuilder(260);
        GetClassName(hWnd, sb, sb.Capacity);
        // "#32770" is the Win32 class name of standard dialog boxes; any other window is skipped
        // and enumeration continues.
        if (sb.ToString() != "#32770")
        {
            return true;
        }
        // Got it
        Rectangle frmRect = new Rectangle(mOwner.Location, mOwner.Size);
        RECT dlgRect;
        GetWindowRect(hWnd, out dlgRect);
        // Centers while keeping the dialog's size: x = owner left + (owner width - dialog width) /
        // 2, e.g. owner at 100 with width 800 and dialog width 400 gives 100 + 200 = 300.
        MoveWindow(hWnd, frmRect.Left + (frmRect.Width - dlgRect.Right + dlgRect.Left) / 2,
            frmRect.Top + (frmRect.Height - dlgRect.Bottom + dlgRect.Top) / 2, dlgRect.Right - dlgRect.Left, dlgRect.Bottom - dlgRect.Top, true);
        // Stops after the first match, which also makes EnumThreadWindows return false so no retry
        // is queued.
        return false;
    }

    public void Dispose()
    {
        // Cancels searches already posted but not yet run.
        mTries = -1;
    }
}
