/*
 * A small modal message box whose layout follows its auto-sized label. SetMessage must be called
 * before the dialog is shown, because the Load handler places the OK button and sizes the window
 * from the label's final bounds.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

internal sealed class MessageDialog : Form
{
    private IContainer components;

    private Button okButton;

    internal Label messageLabel;

    public MessageDialog()
    {
        this.InitializeComponent();
    }

    public void SetMessage(string text)
    {
        this.messageLabel.Text = text;
    }

    public void SetOkVisible(bool visible)
    {
        // With the control box turned off, hiding the button leaves the dialog with no visible
        // close control.
        this.okButton.Visible = visible;
        this.okButton.Enabled = visible;
    }

    private void MessageDialog_Load(object sender, EventArgs e)
    {
        // Right-aligns the button 20 pixels below the label. For example, a label ending at x 300
        // and y 50 with a 75x37 button places the button at (225, 70) and makes the client area
        // 310 by 127.
        int right = Math.Max(this.messageLabel.Right, this.messageLabel.Left + this.okButton.Width);
        this.okButton.Location = new Point(right - this.okButton.Width, this.messageLabel.Bottom + 20);
        this.ClientSize = new Size(right + 10, this.okButton.Bottom + 20);
    }

    private void MessageDialog_Shown(object sender, EventArgs e)
    {
        this.WindowState = FormWindowState.Normal;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(MessageDialog));
        this.okButton = new Button();
        this.messageLabel = new Label();
        this.SuspendLayout();
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Location = new Point(417, 212);
        this.okButton.Name = ObfuscatedStringCache.GetString(667401589);
        this.okButton.Size = new Size(75, 37);
        this.okButton.TabIndex = 0;
        this.okButton.Tag = ObfuscatedStringCache.GetString(667401595);
        this.okButton.Text = LocalizedResources.GetStringResource43();
        this.okButton.UseVisualStyleBackColor = true;
        this.messageLabel.AutoSize = true;
        this.messageLabel.Location = new Point(12, 21);
        this.messageLabel.Name = ObfuscatedStringCache.GetString(667401610);
        this.messageLabel.Size = new Size(24, 13);
        this.messageLabel.TabIndex = 1;
        this.messageLabel.Text = LocalizedResources.GetStringResource45();
        this.messageLabel.UseMnemonic = false;
        this.AcceptButton = this.okButton;
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(504, 261);
        this.ControlBox = false;
        this.Controls.Add(this.messageLabel);
        this.Controls.Add(this.okButton);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.Icon = (Icon)componentResourceManager.GetObject(ObfuscatedStringCache.GetString(667399786));
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = ObfuscatedStringCache.GetString(667401626);
        this.StartPosition = FormStartPosition.CenterParent;
        this.Text = LocalizedResources.GetStringResource44();
        this.Load += new EventHandler(this.MessageDialog_Load);
        this.Shown += new EventHandler(this.MessageDialog_Shown);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
