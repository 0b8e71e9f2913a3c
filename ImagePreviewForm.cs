/*
 * Shows one image zoomed to fit inside a fixed-size dialog with a 20-pixel margin, and closes the
 * dialog when the user clicks either the image or the margin around it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ImagePreviewForm : Form
{
    private IContainer components;
    private PictureBox pictureBox;

    public ImagePreviewForm(Image image)
    {
        InitializeComponent();
        pictureBox.Image = image;
    }

    private void ImagePreviewForm_Click(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Both click handlers are needed: the docked picture covers everything except the 20-pixel
    /// padding, so the form itself receives a click only in that border.
    /// </summary>
    private void pictureBox_Click(object sender, EventArgs e)
    {
        Close();
    }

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
        this.pictureBox = new PictureBox();
        ((ISupportInitialize)this.pictureBox).BeginInit();
        this.SuspendLayout();
        // 
        // pictureBox
        // 
        this.pictureBox.Dock = DockStyle.Fill;
        this.pictureBox.Location = new Point(20, 20);
        this.pictureBox.Name = ObfuscatedStringCache.GetString(667375629);
        this.pictureBox.Size = new Size(600, 400);
        this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        this.pictureBox.TabIndex = 0;
        this.pictureBox.TabStop = false;
        this.pictureBox.WaitOnLoad = true;
        this.pictureBox.Click += new EventHandler(this.pictureBox_Click);
        // 
        // ImagePreviewForm
        // 
        this.AutoScaleDimensions = new SizeF(96F, 96F);
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
        this.ClientSize = new Size(640, 440);
        this.ControlBox = false;
        this.Controls.Add(this.pictureBox);
        this.DoubleBuffered = true;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Name = ObfuscatedStringCache.GetString(667375651);
        this.Padding = new Padding(20);
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
        this.Click += new EventHandler(this.ImagePreviewForm_Click);
        ((ISupportInitialize)this.pictureBox).EndInit();
        this.ResumeLayout(false);
    }
}
