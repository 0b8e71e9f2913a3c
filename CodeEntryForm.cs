/*
 * Modal dialog that asks for a code. OK stores the trimmed text and closes with DialogResult.OK.
 * Cancel closes with Cancel. The third button opens a separate code dialog.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

#nullable enable

#pragma warning disable CS0108

#pragma warning disable 1591

internal sealed class CodeEntryForm : Form
{
    private IContainer components;
    private Label messageLabel;
    private TextBox inputTextBox;
    private Button codeButton;
    private Button cancelButton;
    private Button okButton;
    /// <summary>
    /// Starts empty and changes only on OK, so after Cancel GetEnteredText returns an empty string.
    /// </summary>
    private string enteredText = string.Empty;

    public CodeEntryForm()
    {
        InitializeComponent();
    }

    public string GetEnteredText() => enteredText;

    /// <summary>
    /// Any exception from the code dialog is caught and reported in a message box instead of being
    /// raised.
    /// </summary>
    private void OnCodeButtonClick(object sender, EventArgs e)
    {
        try
        {
            CodeImageRenderer.ShowCodeDialog(this);
        }
        catch
        {
            CodeImageRenderer.ShowMessage(LocalizedResources.GetStringResource152(), this, ObfuscatedStringCache.GetString(667400905) + LocalizedResources.GetStringResource154(), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, default(LayoutForm.DialogOptions));
        }
    }

    private void OnCancelButtonClick(object sender, EventArgs e)
    {
        base.DialogResult = DialogResult.Cancel;
        Close();
    }

    /// <summary>
    /// Leading and trailing whitespace are removed before the text is stored.
    /// </summary>
    private void OnOkButtonClick(object sender, EventArgs e)
    {
        enteredText = inputTextBox.Text.Trim();
        base.DialogResult = DialogResult.OK;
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

    /// <summary>
    /// The input box has TabIndex 0, so it gets focus first. With ControlBox false, only the
    /// buttons close the form.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(CodeEntryForm));
        messageLabel = new Label();
        inputTextBox = new TextBox();
        codeButton = new Button();
        cancelButton = new Button();
        okButton = new Button();
        SuspendLayout();
        messageLabel.AutoSize = true;
        messageLabel.Font = new Font(ObfuscatedStringCache.GetString(667400097), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
        messageLabel.Location = new Point(12, 9);
        messageLabel.Name = ObfuscatedStringCache.GetString(667375686);
        messageLabel.Size = new Size(255, 96);
        messageLabel.TabIndex = 5;
        messageLabel.Tag = ObfuscatedStringCache.GetString(667375691);
        messageLabel.Text = LocalizedResources.GetStringResource151();
        inputTextBox.ForeColor = Color.Blue;
        inputTextBox.Location = new Point(31, 122);
        inputTextBox.Name = ObfuscatedStringCache.GetString(667401087);
        inputTextBox.Size = new Size(224, 20);
        inputTextBox.TabIndex = 0;
        inputTextBox.TextAlign = HorizontalAlignment.Center;
        codeButton.Location = new Point(25, 160);
        codeButton.Name = ObfuscatedStringCache.GetString(667401513);
        codeButton.Size = new Size(75, 39);
        codeButton.TabIndex = 3;
        codeButton.Tag = ObfuscatedStringCache.GetString(667401529);
        codeButton.Text = LocalizedResources.GetStringResource150();
        codeButton.UseVisualStyleBackColor = true;
        codeButton.Click += OnCodeButtonClick;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(106, 160);
        cancelButton.Name = ObfuscatedStringCache.GetString(667401291);
        cancelButton.Size = new Size(75, 39);
        cancelButton.TabIndex = 2;
        cancelButton.Tag = ObfuscatedStringCache.GetString(667401317);
        cancelButton.Text = LocalizedResources.GetStringResource1();
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += OnCancelButtonClick;
        okButton.Location = new Point(187, 160);
        okButton.Name = ObfuscatedStringCache.GetString(667375713);
        okButton.Size = new Size(75, 39);
        okButton.TabIndex = 1;
        okButton.Tag = ObfuscatedStringCache.GetString(667375741);
        okButton.Text = LocalizedResources.GetStringResource153();
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += OnOkButtonClick;
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(284, 229);
        ControlBox = false;
        Controls.Add(codeButton);
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(messageLabel);
        Controls.Add(inputTextBox);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Icon = (Icon)(resources.GetObject(ObfuscatedStringCache.GetString(667399786)));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = ObfuscatedStringCache.GetString(667375756);
        StartPosition = FormStartPosition.CenterParent;
        Tag = ObfuscatedStringCache.GetString(667375775);
        Text = LocalizedResources.GetStringResource155();
        ResumeLayout(false);
        PerformLayout();
    }
}
