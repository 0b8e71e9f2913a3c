/*
 * A dialog that draws a code image from a stored path string and shows the same string as a blue
 * clickable label. SetImagePath must be called before the form loads, because the Load handler
 * reads imagePath to render the image and fill in the label. Clicking either the image or the
 * label opens the link and closes the dialog, but only when CodeImageRenderer allows it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class ImagePreviewForm2 : System.Windows.Forms.Form
{
    private IContainer components;

    private Label infoLabel;

    private PictureBox codePictureBox;

    private Button okButton;

    private Label linkLabel;

    private string imagePath = ObfuscatedStringCache.GetString(667400184);

    private string message = string.Empty;

    public ImagePreviewForm2()
    {
        this.InitializeComponent();
    }

    public void SetImagePath(string path)
    {
        this.imagePath = path;
    }

    public void SetMessage(string text)
    {
        this.message = text;
    }

    private void ImagePreviewForm2_Load(object sender, EventArgs e)
    {
        this.codePictureBox.Image = (Image)CodeImageRenderer.CreateCodeImage(this.imagePath, ObfuscatedStringCache.GetString(667400184));
        // A null or empty path shows a fixed looked-up text in place of the path.
        if (string.IsNullOrEmpty(this.imagePath))
        {
            this.linkLabel.Text = ObfuscatedStringCache.GetString(667400184);
            return;
        }
        this.linkLabel.Text = this.imagePath;
    }

    private void Link_Click(object sender, EventArgs e)
    {
        // When opening is not possible, the click is ignored and the dialog stays open.
        if (CodeImageRenderer.CanOpenLink())
        {
            CodeImageRenderer.OpenLink(this.imagePath, this, ObfuscatedStringCache.GetString(667400221), false);
            this.Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// UseMnemonic is false, so an ampersand in the info text is shown as written.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ImagePreviewForm2));
        this.infoLabel = new Label();
        this.codePictureBox = new PictureBox();
        this.okButton = new Button();
        this.linkLabel = new Label();
        ((ISupportInitialize)this.codePictureBox).BeginInit();
        this.SuspendLayout();
        componentResourceManager.ApplyResources(this.infoLabel, ObfuscatedStringCache.GetString(667400235));
        this.infoLabel.Name = ObfuscatedStringCache.GetString(667400235);
        this.infoLabel.UseMnemonic = false;
        this.codePictureBox.BorderStyle = BorderStyle.FixedSingle;
        componentResourceManager.ApplyResources(this.codePictureBox, ObfuscatedStringCache.GetString(667400261));
        this.codePictureBox.Name = ObfuscatedStringCache.GetString(667400261);
        this.codePictureBox.TabStop = false;
        this.codePictureBox.Click += new EventHandler(this.Link_Click);
        this.okButton.DialogResult = DialogResult.OK;
        componentResourceManager.ApplyResources(this.okButton, ObfuscatedStringCache.GetString(667400275));
        this.okButton.Name = ObfuscatedStringCache.GetString(667400275);
        this.okButton.UseVisualStyleBackColor = true;
        componentResourceManager.ApplyResources(this.linkLabel, ObfuscatedStringCache.GetString(667400300));
        this.linkLabel.ForeColor = Color.Blue;
        this.linkLabel.Name = ObfuscatedStringCache.GetString(667400300);
        this.linkLabel.Click += new EventHandler(this.Link_Click);
        this.AcceptButton = this.okButton;
        componentResourceManager.ApplyResources(this, ObfuscatedStringCache.GetString(667400319));
        this.ControlBox = false;
        this.Controls.Add(this.linkLabel);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.infoLabel);
        this.Controls.Add(this.codePictureBox);
        this.DoubleBuffered = true;
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ObfuscatedStringCache.GetString(667400323);
        this.Load += new EventHandler(this.ImagePreviewForm2_Load);
        ((ISupportInitialize)this.codePictureBox).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
