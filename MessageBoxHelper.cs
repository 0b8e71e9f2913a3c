/*
 * The message box and web-page helper the licence-key dialog calls. ohk shows a message box over
 * an owner window and tells whether it was answered OK or Yes. ohe (the purchase page) and ohf
 * (the contact page) open pages whose addresses are not in the sources: they throw, and the
 * dialog shows its own message in their place.
 */
using System;
using System.Windows.Forms;

internal static class MessageBoxHelper
{
    /// <summary>Whose message box it is; the dialog passes only the default.</summary>
    public enum MessageBoxOwner
    {
        None
    }

    /// <summary>The kind and the flag are kept as the dialog passes them (the default and false).</summary>
    public static bool ohk(string text, IWin32Window owner, MessageBoxOwner kind, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool flag, MessageBoxDefaultButton defaultButton)
    {
        DialogResult result = MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
        return result == DialogResult.OK || result == DialogResult.Yes;
    }

    public static void ohe(Form owner)
    {
        throw new InvalidOperationException("The purchase page's address is not in the sources.");
    }

    public static void ohf(Form owner)
    {
        throw new InvalidOperationException("The contact page's address is not in the sources.");
    }
}
