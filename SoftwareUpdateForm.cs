/*
 * Shows a fixed-size dialog that describes an available software update and lets the user download
 * and launch its installer. The dialog is filled from the first row of a table in the supplied
 * DataSet. The constructor builds the controls. The Load handler then reads the notes, title and
 * details path from the row, and ArrangeLayout sizes and places every control and reveals the
 * content group box. The update button downloads the installer bytes, saves them under a directory
 * named by an environment variable, starts the file through the shell and closes the dialog with
 * OK or Abort. Progress and errors go out as text events to handlers attached through
 * AddLogHandler.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

internal sealed class SoftwareUpdateForm : Form
{
    /// <summary>
    /// The notes texts start empty, and ArrangeLayout treats an empty value as absent when it
    /// decides whether to show the toggle buttons. detailsPath is appended to a link prefix when
    /// the details button is clicked.
    /// </summary>
    private string primaryNotes = string.Empty, secondaryNotes = string.Empty, detailsPath = string.Empty;

    private AppEnvironment.SoftwareKind updateKind;
    private DataSet? updateData;
    /// <summary>
    /// Multicast log delegate, changed only through the compare-and-swap loops in AddLogHandler and
    /// RemoveLogHandler.
    /// </summary>
    private EventHandler? logHandler;
    private IContainer? components;
    private Label titleLabel;
    private Button updateButton;
    private Button cancelButton;
    private PictureBox previewPictureBox;
    private RadioButton primaryNotesRadioButton;
    private RadioButton secondaryNotesRadioButton;
    private RadioButton detailsRadioButton;
    private GroupBox contentGroupBox;
    private TextBox notesTextBox;
    private Button helpButton;

    public SoftwareUpdateForm(DataSet data, AppEnvironment.SoftwareKind kind)
    {
        InitializeComponent();
        // Setting the minimum and maximum to the same size stops the user from resizing the
        // dialog. ArrangeLayout applies this size again before it does its layout sums.
        Size = new Size(550, 520);
        MaximumSize = Size;
        MinimumSize = Size;
        updateKind = kind;
        updateData = data;
        Log(StringTable.gso(-188879359));
    }

    /// <summary>
    /// Runs on the form's Load event, after the constructor has stored the DataSet and the kind. It
    /// needs a first row in the named table and ends by calling ArrangeLayout.
    /// </summary>
    private void SoftwareUpdateForm_Load(object? sender, EventArgs e)
    {
        DataRow row = updateData.Tables[StringTable.gso(-188955055)].Rows[0];
        // A column counts as present only if it is neither DBNull nor an empty string. A missing
        // value leaves the field empty and writes a log line instead.
        if (row[StringTable.gso(-188879234)] != System.DBNull.Value && !string.IsNullOrEmpty((string)row[StringTable.gso(-188879234)]))
        {
            secondaryNotes = AppEnvironment.StripMarkers((string)row[StringTable.gso(-188879234)]);
        }
        else
            Log(StringTable.gso(-188879249));

        if (row[StringTable.gso(-188879429)] != System.DBNull.Value && !string.IsNullOrEmpty((string)row[StringTable.gso(-188879429)]))
        {
            primaryNotes = AppEnvironment.StripMarkers((string)row[StringTable.gso(-188879429)]);
        }
        else Log(StringTable.gso(-188879442));

        // Only the two handled kinds get a title prefix and a default details path. Any other kind
        // starts with an empty title and keeps an empty details path unless the row supplies one.
        switch (updateKind)
        {
            case AppEnvironment.SoftwareKind.RFETOUCH_SOFTWARE:
            case AppEnvironment.SoftwareKind.RFEWIN_SOFTWARE:
                titleLabel.Text = LocalizedResources.meg();
                detailsPath = StringTable.gso(-188879364);
                break;
            default:
                titleLabel.Text = string.Empty;
                Log(StringTable.gso(-188879396));
                break;
        }

        // The row's value is appended to the kind-specific prefix, so the label shows the prefix
        // followed by that value.
        titleLabel.Text += (string)row[StringTable.gso(-188955237)];
        Log(StringTable.gso(-188879569) + titleLabel.Text);
        // The primary notes are shown first, which matches the primary toggle being checked at
        // design time.
        notesTextBox.Text = primaryNotes;

        // A details path in the row takes the place of the kind default set above.
        if (row[StringTable.gso(-188879609)] != System.DBNull.Value && !string.IsNullOrEmpty((string)row[StringTable.gso(-188879609)]))
        {
            detailsPath = (string)row[StringTable.gso(-188879609)];
        }
        else Log(StringTable.gso(-188879497));

        previewPictureBox.Image = (Image)AppEnvironment.Status.Image;
        ArrangeLayout();
    }

    /// <summary>
    /// Gives all the buttons and toggles one 122 by 56 size. It swaps their text for images and
    /// makes them flat and borderless. The selected toggles keep the control background colour.
    /// </summary>
    private void StyleButtons()
    {
        const int height = 56;
        const int width = 122;
        Size size = new Size(width, height);
        updateButton.Size = size;
        cancelButton.Size = updateButton.Size;
        secondaryNotesRadioButton.Size = updateButton.Size;
        primaryNotesRadioButton.Size = updateButton.Size;
        primaryNotesRadioButton.Size = updateButton.Size;
        secondaryNotesRadioButton.Size = updateButton.Size;
        detailsRadioButton.Size = updateButton.Size;
        helpButton.Size = updateButton.Size;

        updateButton.Image = (Image)LocalizedResources.lxm();
        updateButton.Text = string.Empty;
        updateButton.FlatStyle = FlatStyle.Flat;
        updateButton.FlatAppearance.BorderSize = 0;

        cancelButton.Image = (Image)LocalizedResources.lxh();
        cancelButton.FlatStyle = updateButton.FlatStyle;
        cancelButton.FlatAppearance.BorderSize = updateButton.FlatAppearance.BorderSize;
        cancelButton.Text = string.Empty;

        helpButton.Image = (Image)LocalizedResources.lxi();
        helpButton.FlatStyle = updateButton.FlatStyle;
        helpButton.FlatAppearance.BorderSize = updateButton.FlatAppearance.BorderSize;
        helpButton.Text = string.Empty;

        primaryNotesRadioButton.Image = (Image)LocalizedResources.lxj();
        primaryNotesRadioButton.FlatStyle = updateButton.FlatStyle;
        primaryNotesRadioButton.Text = string.Empty;
        primaryNotesRadioButton.FlatAppearance.CheckedBackColor = SystemColors.Control;
        primaryNotesRadioButton.FlatAppearance.BorderSize = updateButton.FlatAppearance.BorderSize;

        secondaryNotesRadioButton.Image = (Image)LocalizedResources.lxg();
        secondaryNotesRadioButton.FlatStyle = updateButton.FlatStyle;
        secondaryNotesRadioButton.FlatAppearance.BorderSize = updateButton.FlatAppearance.BorderSize;
        secondaryNotesRadioButton.Text = string.Empty;
        secondaryNotesRadioButton.FlatAppearance.CheckedBackColor = SystemColors.Control;

        detailsRadioButton.Image = (Image)LocalizedResources.lxl();
        detailsRadioButton.FlatStyle = updateButton.FlatStyle;
        detailsRadioButton.FlatAppearance.BorderSize = updateButton.FlatAppearance.BorderSize;
        detailsRadioButton.Text = string.Empty;
    }

    /// <summary>
    /// Must run after StyleButtons has set the button height, which is why it calls StyleButtons
    /// first. Each position below is derived from the group box, which is laid out first. For
    /// example, with a 540 by 480 client area and 56-pixel buttons, the group box is 530 by 404 at
    /// (5,0). The buttons then sit at 404 + (520 - 404) / 2 - 28 = 434, measured against the outer
    /// form height of 520.
    /// </summary>
    private void ArrangeLayout()
    {
        Size = new Size(550, 520);
        MaximumSize = Size;
        MinimumSize = Size;
        StyleButtons();
        contentGroupBox.Size = new Size(ClientSize.Width - 10, ClientSize.Height - 20 - updateButton.Height);
        contentGroupBox.Location = new Point(5, 0);
        var buttonTop = contentGroupBox.Bottom + (Height - contentGroupBox.Bottom) / 2 - updateButton.Height / 2;
        updateButton.Location = new Point(contentGroupBox.Right - updateButton.Width, buttonTop);
        cancelButton.Location = new Point(contentGroupBox.Left, buttonTop);
        // CenterX centres within the group box width, so with a width of 530 a 122-wide button
        // goes to x = (530 - 122) / 2 = 204.
        helpButton.Location = new Point(CenterX(helpButton.Width), buttonTop);
        titleLabel.Location = new Point(CenterX(titleLabel.Width), 20);

        // If there are no secondary notes, both toggles are hidden and the primary notes stay
        // shown. If only the secondary notes exist, they are shown and the toggles are hidden. The
        // toggles stay visible only when both texts are present.
        if (string.IsNullOrEmpty(secondaryNotes))
        {
            secondaryNotesRadioButton.Visible = false;
            primaryNotesRadioButton.Visible = false;
        }
        else if (string.IsNullOrEmpty(primaryNotes))
        {
            notesTextBox.Text = secondaryNotes;
            secondaryNotesRadioButton.Visible = false;
            primaryNotesRadioButton.Visible = false;
        }

        previewPictureBox.Size = new Size(330, 220);
        previewPictureBox.Location = new Point(5, titleLabel.Bottom + 10);
        // Centres the toggle in the space right of the picture. With a group box width of 530 and
        // the picture's right edge at 335, x = 335 + (530 - 335) / 2 - 61 = 371, using integer
        // division.
        primaryNotesRadioButton.Location = new Point(previewPictureBox.Right + (contentGroupBox.Width - previewPictureBox.Right) / 2 - primaryNotesRadioButton.Width / 2, previewPictureBox.Top);
        secondaryNotesRadioButton.Location = new Point(primaryNotesRadioButton.Location.X, primaryNotesRadioButton.Bottom + 10);
        notesTextBox.Location = new Point(5, previewPictureBox.Bottom + 10);
        // The text box fills the rest of the group box below the picture, with a 10-pixel margin
        // on each side horizontally.
        notesTextBox.Size = new Size(contentGroupBox.Width - 10, contentGroupBox.Height - previewPictureBox.Bottom - 20);
        detailsRadioButton.Location = new Point(primaryNotesRadioButton.Left, previewPictureBox.Bottom - detailsRadioButton.Height);
        contentGroupBox.Visible = true;
    }

    /// <summary>
    /// The busy indicator is turned on for the whole operation and is always cleared in finally.
    /// Setting DialogResult there closes the modal dialog: OK only when the installer was saved and
    /// started, Abort otherwise, including for an unhandled kind.
    /// </summary>
    private void UpdateButton_Click(object? sender, EventArgs e)
    {
        var succeeded = false;
        Log(StringTable.gso(-188879684));

        try
        {
            WaitWindowManager.SetBusy(true);

            switch (updateKind)
            {
                case AppEnvironment.SoftwareKind.RFETOUCH_SOFTWARE:
                    succeeded = DownloadAndRunInstaller(StringTable.gso(-188879734), StringTable.gso(-188879662));
                    // The update command is issued whatever DownloadAndRunInstaller returned.
                    ProgramCommands.Issue(CommandKind.UPDATE_SW, string.Empty);
                    break;
                case AppEnvironment.SoftwareKind.RFEWIN_SOFTWARE:
                    succeeded = DownloadAndRunInstaller(StringTable.gso(-188879823), StringTable.gso(-188879854));
                    ProgramCommands.Issue(CommandKind.UPDATE_SW, string.Empty);
                    break;
                default:
                    Log(StringTable.gso(-188879860));
                    break;
            }

            Log(StringTable.gso(-188879569) + updateKind + StringTable.gso(-188879806));
        }
        catch (Exception ex)
        {
            Log(StringTable.gso(-188941343) + updateKind + StringTable.gso(-188879943) + ex.ToString());
        }
        finally
        {
            WaitWindowManager.SetBusy(false);
            DialogResult = succeeded ? DialogResult.OK : DialogResult.Abort;
        }
    }

    /// <summary>
    /// Downloads fileName from a fixed prefix, saves it as targetFileName, and starts it through
    /// the shell. It returns false if the download is empty, the save fails or anything throws. On
    /// failure the user sees a message box, except for one native error code, which is only logged.
    /// </summary>
    private bool DownloadAndRunInstaller(string fileName, string targetFileName)
    {
        var success = true;

        try
        {
            var messages = string.Empty;
            var installerPath = Path.Combine(Environment.GetEnvironmentVariable(StringTable.gso(-188879955)), targetFileName);

            // When this check is true, one substring of the file name is replaced before the
            // download address is built.
            if (AppEnvironment.IsDownloadSucceeded())
            {
                fileName = fileName.Replace(StringTable.gso(-188952747), StringTable.gso(-188952768));
            }

            byte[] data;
            var downloadError = string.Empty;

            // Download errors come back in downloadError instead of as exceptions, and are
            // gathered into messages.
            data = AppEnvironment.DownloadBytes(StringTable.gso(-188879976) + fileName, out downloadError, string.Empty, false);

            if (!string.IsNullOrEmpty(downloadError))
            {
                messages = messages + downloadError + Environment.NewLine;
            }

            // A null or zero-length result counts as a failed download.
            if (data != null && data.Length != 0)
            {
                Log(StringTable.gso(-188879873) + fileName);
                // The save's own out text replaces messages. After this call, the text logged
                // below is whatever the save reported.
                success = AppEnvironment.TrySavePayload(Path.GetFileName(fileName), data, installerPath, out messages, false);

                if (success)
                {
                    Log(StringTable.gso(-188879929) + updateKind + StringTable.gso(-188880066) + installerPath);
                }
            }
            else
            {
                success = false;
                Log(StringTable.gso(-188880100) + updateKind + StringTable.gso(-188880023));
            }

            if (!string.IsNullOrEmpty(messages))
            {
                Log(messages);
            }

            if (success)
            {
                // UseShellExecute lets the shell open the saved file. A Win32Exception raised by
                // the launch is handled by the first catch.
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = installerPath,
                    UseShellExecute = true
                };

                Process.Start(startInfo);
                Log(StringTable.gso(-188880063) + updateKind + StringTable.gso(-188880221));
            }
            else
            {
                CodeImageRenderer.ShowMessage(LocalizedResources.meq(), this, StringTable.gso(-188880234));
            }
        }
        catch (Win32Exception win32Exception)
        {
            success = false;

            // This native code is logged only and shows no message box. Every other Win32 error
            // also informs the user.
            if (win32Exception.NativeErrorCode == 1223)
            {
                Log(StringTable.gso(-188880248) + win32Exception.ToString());
            }
            else
            {
                Log(StringTable.gso(-188880139) + fileName + StringTable.gso(-188954798) + win32Exception.ToString());
                CodeImageRenderer.ShowMessage(LocalizedResources.met() + win32Exception.Message, this, StringTable.gso(-188880234));
            }
        }
        catch (Exception ex)
        {
            success = false;
            Log(StringTable.gso(-188880139) + fileName + StringTable.gso(-188954798) + ex.ToString());
            CodeImageRenderer.ShowMessage(LocalizedResources.met() + ex.Message, this, StringTable.gso(-188880234));
        }

        return success;
    }

    /// <summary>
    /// Opens the current image at full size in a modal preview window, which is disposed when it
    /// closes. Nothing happens if there is no image.
    /// </summary>
    private void PreviewPictureBox_Click(object? sender, EventArgs e)
    {
        if (previewPictureBox.Image != null)
        {
            using (var previewForm = new ImagePreviewForm(previewPictureBox.Image))
            {
                previewForm.ShowDialog(this);
            }
        }
    }

    /// <summary>
    /// Both notes toggles share this handler. It shows the text for whichever toggle is now checked
    /// and swaps both images so the pair reflects the selection.
    /// </summary>
    private void NotesRadioButton_Click(object? sender, EventArgs e)
    {
        if (primaryNotesRadioButton.Checked)
        {
            notesTextBox.Text = primaryNotes;
            primaryNotesRadioButton.Image = (Image)LocalizedResources.lxj();
            secondaryNotesRadioButton.Image = (Image)LocalizedResources.lxg();
        }
        else
        {
            notesTextBox.Text = secondaryNotes;
            primaryNotesRadioButton.Image = (Image)LocalizedResources.lxk();
            secondaryNotesRadioButton.Image = (Image)LocalizedResources.lxf();
        }
    }

    /// <summary>
    /// Returns the x offset that centres a control of the given width in the group box. A wider
    /// control gives a negative offset.
    /// </summary>
    private int CenterX(int width)
    {
        return (contentGroupBox.Width - width) / 2;
    }

    /// <summary>
    /// Lock-free add. It combines the handler with the delegate it read, then swaps it in only if
    /// the field still holds that delegate. If another thread changed the field in between, it
    /// retries with the new value.
    /// </summary>
    public void AddLogHandler(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = logHandler;

        do
        {
            original = current;
            EventHandler combined = (EventHandler)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref logHandler, combined, original);
        }
        while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Mirror of AddLogHandler using Delegate.Remove. When the last handler is removed, the field
    /// goes back to null.
    /// </summary>
    public void RemoveLogHandler(EventHandler handler)
    {
        EventHandler original;
        EventHandler current = logHandler;

        do
        {
            original = current;
            EventHandler remaining = (EventHandler)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref logHandler, remaining, original);
        }
        while (!ReferenceEquals(current, original));
    }

    private void OnLogMessage(TextEventArgs args)
    {
        // The field is read once. With no handlers attached, the message is dropped.
        logHandler?.Invoke(this, args);
    }

    protected void Log(string message)
    {
        OnLogMessage(new TextEventArgs(message));
    }

    private void HelpButton_Click(object? sender, EventArgs e)
    {
        // Opens a fixed help link. It passes true as the last argument, where the details link
        // passes false.
        CodeImageRenderer.OpenLink(StringTable.gso(-188880185), this, LocalizedResources.men(), true);
    }

    private void DetailsRadioButton_Click(object? sender, EventArgs e)
    {
        // The details link is a fixed prefix followed by the details path chosen in the Load
        // handler.
        CodeImageRenderer.OpenLink(StringTable.gso(-188880286) + detailsPath, this, LocalizedResources.men(), false);
    }

    protected override void Dispose(bool disposing)
    {
        // Disposes the components container only during explicit disposal and only if it exists.
        // The base class then disposes the controls.
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Creates the controls with design-time values. Most sizes and positions are later overwritten
    /// by StyleButtons and ArrangeLayout during Load. The group box starts hidden until that layout
    /// is done. The cancel button, registered as CancelButton with DialogResult Cancel, closes the
    /// dialog on click or Escape.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(SoftwareUpdateForm));
        titleLabel = new Label();
        updateButton = new Button();
        cancelButton = new Button();
        previewPictureBox = new PictureBox();
        primaryNotesRadioButton = new RadioButton();
        secondaryNotesRadioButton = new RadioButton();
        detailsRadioButton = new RadioButton();
        contentGroupBox = new GroupBox();
        notesTextBox = new TextBox();
        helpButton = new Button();
        ((ISupportInitialize)previewPictureBox).BeginInit();
        contentGroupBox.SuspendLayout();
        SuspendLayout();

        titleLabel.AutoSize = true;
        titleLabel.Font = new Font(StringTable.gso(-188904974), 11.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        titleLabel.ForeColor = Color.Blue;
        titleLabel.Location = new Point(25, 16);
        titleLabel.Name = StringTable.gso(-188880303);
        titleLabel.Size = new Size(187, 36);
        titleLabel.TabIndex = 0;
        titleLabel.Text = LocalizedResources.meh();
        titleLabel.TextAlign = ContentAlignment.MiddleCenter;

        updateButton.AutoSize = true;
        updateButton.Font = new Font(StringTable.gso(-188904974), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        updateButton.Location = new Point(348, 444);
        updateButton.Name = StringTable.gso(-188880312);
        updateButton.Size = new Size(135, 44);
        updateButton.TabIndex = 1;
        updateButton.Text = LocalizedResources.mer();
        updateButton.UseVisualStyleBackColor = true;
        updateButton.Click += new EventHandler(UpdateButton_Click);

        cancelButton.AutoSize = true;
        cancelButton.DialogResult = DialogResult.Cancel;
        cancelButton.Font = new Font(StringTable.gso(-188904974), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        cancelButton.Location = new Point(32, 444);
        cancelButton.Name = StringTable.gso(-188902052);
        cancelButton.Size = new Size(135, 44);
        cancelButton.TabIndex = 2;
        cancelButton.Text = LocalizedResources.GetStringResource1();
        cancelButton.UseVisualStyleBackColor = true;

        previewPictureBox.Location = new Point(17, 64);
        previewPictureBox.Name = StringTable.gso(-188880453);
        previewPictureBox.Size = new Size(152, 86);
        previewPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
        previewPictureBox.TabIndex = 10;
        previewPictureBox.TabStop = false;
        previewPictureBox.Click += new EventHandler(PreviewPictureBox_Click);

        primaryNotesRadioButton.Appearance = Appearance.Button;
        primaryNotesRadioButton.AutoSize = true;
        primaryNotesRadioButton.Checked = true;
        primaryNotesRadioButton.Font = new Font(StringTable.gso(-188904974), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        primaryNotesRadioButton.Location = new Point(278, 64);
        primaryNotesRadioButton.Margin = new Padding(3, 4, 3, 4);
        primaryNotesRadioButton.Name = StringTable.gso(-188880491);
        primaryNotesRadioButton.Size = new Size(135, 33);
        primaryNotesRadioButton.TabIndex = 119;
        primaryNotesRadioButton.TabStop = true;
        primaryNotesRadioButton.Text = LocalizedResources.mef();
        primaryNotesRadioButton.TextAlign = ContentAlignment.MiddleCenter;
        primaryNotesRadioButton.UseVisualStyleBackColor = false;
        primaryNotesRadioButton.Click += new EventHandler(NotesRadioButton_Click);

        secondaryNotesRadioButton.Appearance = Appearance.Button;
        secondaryNotesRadioButton.AutoSize = true;
        secondaryNotesRadioButton.Font = new Font(StringTable.gso(-188904974), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        secondaryNotesRadioButton.Location = new Point(278, 105);
        secondaryNotesRadioButton.Margin = new Padding(3, 4, 3, 4);
        secondaryNotesRadioButton.Name = StringTable.gso(-188880501);
        secondaryNotesRadioButton.Size = new Size(100, 33);
        secondaryNotesRadioButton.TabIndex = 120;
        secondaryNotesRadioButton.Text = LocalizedResources.med();
        secondaryNotesRadioButton.TextAlign = ContentAlignment.MiddleCenter;
        secondaryNotesRadioButton.UseVisualStyleBackColor = false;
        secondaryNotesRadioButton.Click += new EventHandler(NotesRadioButton_Click);

        detailsRadioButton.Appearance = Appearance.Button;
        detailsRadioButton.AutoSize = true;
        detailsRadioButton.Font = new Font(StringTable.gso(-188904974), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        detailsRadioButton.Location = new Point(278, 146);
        detailsRadioButton.Margin = new Padding(3, 4, 3, 4);
        detailsRadioButton.Name = StringTable.gso(-188880415);
        detailsRadioButton.Size = new Size(137, 33);
        detailsRadioButton.TabIndex = 121;
        detailsRadioButton.Text = LocalizedResources.mek();
        detailsRadioButton.TextAlign = ContentAlignment.MiddleCenter;
        detailsRadioButton.UseVisualStyleBackColor = false;
        detailsRadioButton.Click += new EventHandler(DetailsRadioButton_Click);

        contentGroupBox.Controls.Add(notesTextBox);
        contentGroupBox.Controls.Add(detailsRadioButton);
        contentGroupBox.Controls.Add(titleLabel);
        contentGroupBox.Controls.Add(secondaryNotesRadioButton);
        contentGroupBox.Controls.Add(previewPictureBox);
        contentGroupBox.Controls.Add(primaryNotesRadioButton);
        contentGroupBox.Location = new Point(43, 30);
        contentGroupBox.Name = StringTable.gso(-188880427);
        contentGroupBox.Size = new Size(460, 398);
        contentGroupBox.TabIndex = 122;
        contentGroupBox.TabStop = false;
        contentGroupBox.Visible = false;

        notesTextBox.BackColor = Color.White;
        notesTextBox.Font = new Font(StringTable.gso(-188880434), 9.75f, FontStyle.Regular, GraphicsUnit.Point, 0);
        notesTextBox.Location = new Point(29, 218);
        notesTextBox.Multiline = true;
        notesTextBox.Name = StringTable.gso(-188880579);
        notesTextBox.ReadOnly = true;
        notesTextBox.ScrollBars = ScrollBars.Vertical;
        notesTextBox.Size = new Size(411, 158);
        notesTextBox.TabIndex = 124;

        helpButton.AutoSize = true;
        helpButton.Font = new Font(StringTable.gso(-188904974), 14.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
        helpButton.Location = new Point(187, 444);
        helpButton.Name = StringTable.gso(-188902278);
        helpButton.Size = new Size(135, 44);
        helpButton.TabIndex = 123;
        helpButton.Text = LocalizedResources.mee();
        helpButton.UseVisualStyleBackColor = true;
        helpButton.Click += new EventHandler(HelpButton_Click);

        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = cancelButton;
        ClientSize = new Size(547, 494);
        ControlBox = false;
        Controls.Add(helpButton);
        Controls.Add(contentGroupBox);
        Controls.Add(cancelButton);
        Controls.Add(updateButton);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Icon = (Icon)resources.GetObject(StringTable.gso(-188902315));
        MaximizeBox = false;
        MinimizeBox = false;
        Name = StringTable.gso(-188880621);
        ShowIcon = false;
        StartPosition = FormStartPosition.CenterScreen;
        Load += new EventHandler(SoftwareUpdateForm_Load);
        ((ISupportInitialize)previewPictureBox).EndInit();
        contentGroupBox.ResumeLayout(false);
        contentGroupBox.PerformLayout();
        ResumeLayout(false);
        PerformLayout();
    }
}
