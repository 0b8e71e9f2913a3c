/*
 * The start: runs the firmware uploader window, the one form built as a main window.
 */
using System;
using System.Windows.Forms;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        Application.Run(new FirmwareUpdateForm());
    }
}
