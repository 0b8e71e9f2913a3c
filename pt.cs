/*
 * The wait window that WaitWindowManager shows on its own thread: a small borderless form with one
 * centred text, whose colour and text the manager sets and which it brings to the front.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class pt : Form
{
    private readonly Label textLabel = new Label();

    public pt()
    {
        FormBorderStyle = FormBorderStyle.None;
        ShowInTaskbar = false;
        Size = new Size(240, 80);
        textLabel.Dock = DockStyle.Fill;
        textLabel.TextAlign = ContentAlignment.MiddleCenter;
        Controls.Add(textLabel);
    }

    // Colour.
    public void fqx(Color color)
    {
        BackColor = color;
    }

    // Text.
    public void fqz(string text)
    {
        Text = text;
        textLabel.Text = text;
    }

    // To the front.
    public void fra()
    {
        BringToFront();
        Refresh();
    }
}
