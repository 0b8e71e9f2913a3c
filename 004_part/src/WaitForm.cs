/*
 * The wait window that WaitWindowManager runs on its own thread (the class it names pt): a small
 * borderless form with one centred label. fqz sets the label's text, fqx the window's colour, and
 * fra, called on every busy tick, redraws it.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class pt : Form
{
    private readonly Label messageLabel;

    public pt()
    {
        FormBorderStyle = FormBorderStyle.None;
        ShowInTaskbar = false;
        ClientSize = new Size(260, 70);
        messageLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter };
        Controls.Add(messageLabel);
    }

    public void fqx(Color color)
    {
        BackColor = color;
    }

    public void fqz(string text)
    {
        messageLabel.Text = text;
    }

    public void fra()
    {
        Refresh();
    }
}
