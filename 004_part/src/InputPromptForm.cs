/*
 * Shows a fixed-size dialog with a prompt, a text box and three buttons. OK trims the typed text,
 * stores it and closes with DialogResult.OK. Cancel closes with DialogResult.Cancel and leaves the
 * stored text empty, so GetInputText returns an empty string unless OK was pressed. The third
 * button calls IconLoader.ojw on this form; if that throws, it shows a message through
 * IconLoader.oke instead of letting the exception escape.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// Dialog asking the user to enter a text value.
/// </summary>
internal sealed class InputPromptForm : Form
{
    private IContainer components;
    private Label promptLabel;
    private TextBox inputTextBox;
    private Button actionButton;
    private Button cancelButton;
    private Button okButton;
    private string inputText = string.Empty;

    public InputPromptForm()
    {
        InitializeComponent();
    }

    public string GetInputText()
    {
        return inputText;
    }

    private void OnActionButtonClick(object sender, EventArgs e)
    {
        try
        {
            IconLoader.ojw(this);
        }
        catch
        {
            IconLoader.oke(AppResources.mew(), this, StringTable.gso(-188901670) + AppResources.mey(), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, CellGridForm.DialogOptions.None);
        }
    }

    private void OnCancelButtonClick(object sender, EventArgs e)
    {
        DialogResult = DialogResult.Cancel;
        Close();
    }

    private void OnOkButtonClick(object sender, EventArgs e)
    {
        inputText = inputTextBox.Text.Trim();
        DialogResult = DialogResult.OK;
        Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(InputPromptForm));
        promptLabel = new Label();
        inputTextBox = new TextBox();
        actionButton = new Button();
        cancelButton = new Button();
        okButton = new Button();
        SuspendLayout();
        // 
        // promptLabel
        // 
        promptLabel.AutoSize = true;
        promptLabel.Font = new Font(StringTable.gso(-188904974), 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
        promptLabel.Location = new Point(12, 9);
        promptLabel.Name = StringTable.gso(-188880576);
        promptLabel.Size = new Size(255, 96);
        promptLabel.TabIndex = 5;
        promptLabel.Tag = StringTable.gso(-188880563);
        promptLabel.Text = AppResources.mev();
        // 
        // inputTextBox
        // 
        inputTextBox.ForeColor = Color.Blue;
        inputTextBox.Location = new Point(31, 122);
        inputTextBox.Name = StringTable.gso(-188901976);
        inputTextBox.Size = new Size(224, 20);
        inputTextBox.TabIndex = 0;
        inputTextBox.TextAlign = HorizontalAlignment.Center;
        // 
        // actionButton
        // 
        actionButton.Location = new Point(25, 160);
        actionButton.Name = StringTable.gso(-188902278);
        actionButton.Size = new Size(75, 39);
        actionButton.TabIndex = 3;
        actionButton.Tag = StringTable.gso(-188902294);
        actionButton.Text = AppResources.meu();
        actionButton.UseVisualStyleBackColor = true;
        actionButton.Click += new EventHandler(OnActionButtonClick);
        // 
        // cancelButton
        // 
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Location = new Point(106, 160);
        cancelButton.Name = StringTable.gso(-188902052);
        cancelButton.Size = new Size(75, 39);
        cancelButton.TabIndex = 2;
        cancelButton.Tag = StringTable.gso(-188902066);
        cancelButton.Text = AppResources.lxn();
        cancelButton.UseVisualStyleBackColor = true;
        cancelButton.Click += new EventHandler(OnCancelButtonClick);
        // 
        // okButton
        // 
        okButton.Location = new Point(187, 160);
        okButton.Name = StringTable.gso(-188880733);
        okButton.Size = new Size(75, 39);
        okButton.TabIndex = 1;
        okButton.Tag = StringTable.gso(-188880745);
        okButton.Text = AppResources.mex();
        okButton.UseVisualStyleBackColor = true;
        okButton.Click += new EventHandler(OnOkButtonClick);
        // 
        // InputPromptForm
        // 
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(284, 229);
        ControlBox = false;
        Controls.Add(actionButton);
        Controls.Add(cancelButton);
        Controls.Add(okButton);
        Controls.Add(promptLabel);
        Controls.Add(inputTextBox);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Icon = (Icon)resources.GetObject(StringTable.gso(-188902315));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.gso(-188880762);
        StartPosition = FormStartPosition.CenterParent;
        Tag = StringTable.gso(-188880647);
        Text = AppResources.mez();
        ResumeLayout(false);
        PerformLayout();
    }
}
