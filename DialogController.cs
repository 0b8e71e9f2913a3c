/*
 * The licence-key activation logic behind ActionDialog. The dialog shows this computer's machine
 * ID (MachineIdentity), which a key is issued for. The key format and the secret that would verify
 * a key are not in the sources, so no key is verified and none is stored: lbh refuses every key,
 * and the licence stays unverified (lbv). Requesting an activation instead (lba, lbz) goes to a
 * licence server that is not in the sources: every request is refused.
 */
using System.Windows.Forms;

internal sealed class DialogController
{
    private static bool cancelled;

    private bool requestMode;

    private bool verified;

    /// <summary>Whether there is an identity to show: the machine ID.</summary>
    public bool lav()
    {
        return !string.IsNullOrEmpty(MachineIdentity.GetMachineId());
    }

    /// <summary>The machine ID the key is issued for.</summary>
    public string lax()
    {
        return MachineIdentity.GetMachineId();
    }

    /// <summary>The licence details; none is held until a key is verified.</summary>
    public string lbg()
    {
        return string.Empty;
    }

    /// <summary>Whether an activation request is pending instead of a key.</summary>
    public bool laz()
    {
        return requestMode;
    }

    public void lba(bool value)
    {
        requestMode = value;
    }

    /// <summary>Checks a key for a subject. No key can be verified here, so every key is refused.</summary>
    public bool lbh(string key, string subject)
    {
        verified = false;
        return verified;
    }

    /// <summary>Stores the verified key (or the request) for the owner; nothing unverified is stored.</summary>
    public bool lbx(bool request, Form owner)
    {
        return verified;
    }

    /// <summary>Whether the licence now in force is verified.</summary>
    public bool lbv()
    {
        return verified;
    }

    /// <summary>Shows the pending request over the owner; leave ends the request mode.</summary>
    public void lci(Form owner, bool leave)
    {
        if (leave)
        {
            requestMode = false;
        }
    }

    /// <summary>
    /// Sends an activation request to the licence server, which is not in the sources: the request
    /// is refused, and handled stays false so that the dialog shows its message.
    /// </summary>
    public bool lbz(string request, out bool handled)
    {
        handled = false;
        requestMode = false;
        return false;
    }

    /// <summary>Follows an accepted request; none is accepted, so the owner stays as it is.</summary>
    public void lch(Form owner)
    {
    }

    /// <summary>Records that the user cancelled the activation.</summary>
    public static void lbc(bool value)
    {
        cancelled = value;
    }
}
