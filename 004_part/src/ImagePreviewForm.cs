/*
 * Shows one image zoomed to fit inside a fixed-size dialog centered on its parent, with no control
 * box, and closes the dialog on any click.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Secondary window that displays an image. Clicking it closes the window.
/// </summary>
internal sealed class ImagePreviewForm : Form
{
    private IContainer components;
    private PictureBox _pb;

    public ImagePreviewForm(Image img)
    {
        InitializeComponent();
        _pb.Image = img;
    }

    /// <summary>
    /// Both handlers are needed because the picture box fills only the area inside the form's
    /// 20-pixel padding, so clicks on that margin reach the form instead.
    /// </summary>
    private void Image_Click(object sender, EventArgs e) => Close();
    private void PB_Click(object sender, EventArgs e) => Close();

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this._pb = new PictureBox();
        ((System.ComponentModel.ISupportInitialize)(this._pb)).BeginInit();
        this.SuspendLayout();
        //
        // _pb
        //
        this._pb.Dock      = DockStyle.Fill;
        this._pb.Location  = new Point(20, 20);
        this._pb.Name      = "_pb";
        this._pb.SizeMode  = PictureBoxSizeMode.Zoom;
        this._pb.Size      = new Size(600, 400);
        this._pb.TabIndex  = 0;
        this._pb.TabStop   = false;
        this._pb.WaitOnLoad = true;
        this._pb.Click    += PB_Click;
        //
        // ImagePreviewForm
        //
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.AutoScaleMode   = AutoScaleMode.Dpi;
        this.AutoSizeMode    = AutoSizeMode.GrowAndShrink;
        this.ClientSize      = new Size(640, 440);
        this.ControlBox      = false;
        this.Controls.Add(this._pb);
        this.DoubleBuffered  = true;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name            = "ImagePopup";
        this.Padding         = new Padding(20);
        this.ShowIcon        = false;
        this.ShowInTaskbar   = false;
        this.StartPosition   = FormStartPosition.CenterParent;
        this.Click          += Image_Click;
        ((System.ComponentModel.ISupportInitialize)(this._pb)).EndInit();
        this.ResumeLayout(false);
    }
}
