/*
 * The program's UI helper for the calls the built windows make: a message box over an owner
 * window (oke) and opening a link or help page in the system's browser (ojq).
 */
using System.Diagnostics;
using System.Windows.Forms;

internal static class IconLoader
{
    public static DialogResult oke(string text, Form owner, string caption)
    {
        return MessageBox.Show(owner, text, caption);
    }

    public static void ojq(string link, Form owner, string caption, bool external)
    {
        try
        {
            Process.Start(new ProcessStartInfo { FileName = link, UseShellExecute = true });
        }
        catch (System.Exception ex)
        {
            oke(ex.Message, owner, caption);
        }
    }
}
