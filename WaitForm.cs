/*
 * The wait window that WaitWindowManager shows on its own thread: a small borderless form with one
 * centred text, whose colour and text the manager sets and which it brings to the front.
 */
using System.Drawing;
using System.Windows.Forms;

internal sealed class WaitForm : Form
{
    private readonly Label textLabel = new Label();

    public WaitForm()
    {
        FormBorderStyle = FormBorderStyle.None;
        ShowInTaskbar = false;
        Size = new Size(240, 80);
        textLabel.Dock = DockStyle.Fill;
        textLabel.TextAlign = ContentAlignment.MiddleCenter;
        Controls.Add(textLabel);
    }

    public void SetColor(Color color)
    {
        BackColor = color;
    }

    public void SetText(string text)
    {
        Text = text;
        textLabel.Text = text;
    }

    public void BringToFrontAndRefresh()
    {
        BringToFront();
        Refresh();
    }
}
