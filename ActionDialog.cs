/// <summary>
/// A modal form that shows an id and details from a DialogController and reads a key from a text
/// box. It closes with OK, Cancel or Retry depending on the controller's answers. Each step appends
/// to the log string, and GetLog returns that text and starts a new log. Load works without a
/// controller, but the button and Shown handlers call it directly, so SetController must run first.
/// </summary>
internal sealed class ActionDialog : System.Windows.Forms.Form
{
	private DialogController controller;

	private string subject;

	private System.ComponentModel.IContainer components;

	private System.Windows.Forms.TextBox idTextBox;

	private System.Windows.Forms.Label idLabel;

	private System.Windows.Forms.Label keyLabel;

	private System.Windows.Forms.TextBox keyTextBox;

	private System.Windows.Forms.TextBox detailsTextBox;

	private System.Windows.Forms.Button acceptButton;

	private System.Windows.Forms.Button cancelButton;

	private System.Windows.Forms.Button openPageButton;

	private System.Windows.Forms.Button retryButton;

	private System.Windows.Forms.Button switchModeButton;

	private System.Windows.Forms.Label detailsLabel;

	private System.Windows.Forms.Button contactButton;

	/// <summary>
	/// The log starts with one table-string line and is rebuilt the same way by GetLog.
	/// </summary>
	private string log = StringTable.nlv(429724672) + System.Environment.NewLine;

	public ActionDialog(string subjectText)
	{
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
		log += StringTable.nlv(429724714) + subjectText + System.Environment.NewLine;
		subject = subjectText;
		InitializeComponent();
		log += StringTable.nlv(429724756) + System.Environment.NewLine;
		Localizer.ApplyLocalization(this, new System.Windows.Forms.ToolTip());
	}

	public void SetController(DialogController value)
	{
		controller = value;
	}

	/// <summary>
	/// Hands back the accumulated text and starts a fresh log, so each call returns only the
	/// entries made since the previous call.
	/// </summary>
	public string GetLog()
	{
		string current = log;
		log = StringTable.nlv(429724672) + System.Environment.NewLine;
		return current;
	}

	private void ActionDialog_Load(object sender, System.EventArgs e)
	{
		log += StringTable.nlv(429724787) + System.Environment.NewLine;
		// Appends the subject to the caption that InitializeComponent set.
		Text += subject;
		if (controller != null)
		{
			log += StringTable.nlv(429725599) + System.Environment.NewLine;
			// The id and details boxes are filled only when a controller is present and lav() is
			// true.
			if (controller.lav())
			{
				log += StringTable.nlv(429725572) + System.Environment.NewLine;
				idTextBox.Text = controller.lax();
				detailsTextBox.Text = controller.lbg();
			}
		}
		// Spans the id box from 5 px right of its label to the key box's right edge. For example,
		// a label right edge of 121 and a key right edge of 502 give a left of 126 and a width of
		// 376.
		idTextBox.Left = idLabel.Right + 5;
		idTextBox.Width = keyTextBox.Right - idLabel.Right - 5;
		// Any language other than the default shrinks the switch button's font to 7 points.
		if (Localizer.GetLanguage() != default(CodeImageRenderer.Language))
		{
			switchModeButton.Font = new System.Drawing.Font(switchModeButton.Font.FontFamily, 7f);
		}
		log += StringTable.nlv(429725660) + System.Environment.NewLine;
	}

	private void AcceptButton_Click(object sender, System.EventArgs e)
	{
		log += StringTable.nlv(429725690) + controller.laz() + System.Environment.NewLine;
		// Cancel is set first, so a failed check or an exception closes the form as Cancel; only
		// the full success chain sets OK.
		DialogResult = System.Windows.Forms.DialogResult.Cancel;
		try
		{
			if (controller.lbh(keyTextBox.Text, subject))
			{
				log += StringTable.nlv(429725468) + System.Environment.NewLine;
				bool flag = controller.laz();
				// lbx is called before laz is read, so it runs even when laz is already true; lbv
				// must then also pass before the result becomes OK.
				if (controller.lbx(flag, this) || controller.laz())
				{
					log += StringTable.nlv(429725497) + System.Environment.NewLine;
					if (controller.lbv())
					{
						log += StringTable.nlv(429725479) + System.Environment.NewLine;
						DialogResult = System.Windows.Forms.DialogResult.OK;
					}
				}
			}
			else
			{
				log += StringTable.nlv(429725506) + System.Environment.NewLine;
				MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429725551)), this, default(MessageBoxHelper.MessageBoxOwner), Localizer.GetLocalizedText(StringTable.nlv(429725340)), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, false, System.Windows.Forms.MessageBoxDefaultButton.Button2);
			}
		}
		catch (System.Exception ex)
		{
			log += StringTable.nlv(429725373) + ex.ToString() + System.Environment.NewLine;
		}
		// Close runs on every path, including after a caught exception.
		Close();
		log += StringTable.nlv(429725351) + System.Environment.NewLine;
	}

	private void OpenPageButton_Click(object sender, System.EventArgs e)
	{
		log += StringTable.nlv(429725206) + System.Environment.NewLine;
		try
		{
			MessageBoxHelper.ohe(this);
		}
		catch (System.Exception)
		{
			MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429725234)), this, default(MessageBoxHelper.MessageBoxOwner), Localizer.GetLocalizedText(StringTable.nlv(429725340)), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, false, System.Windows.Forms.MessageBoxDefaultButton.Button2);
		}
	}

	private void RetryButton_Click(object sender, System.EventArgs e)
	{
		log += StringTable.nlv(429725278) + System.Environment.NewLine;
		if (MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429725310)) + controller.lax() + Localizer.GetLocalizedText(StringTable.nlv(429725293)), this, default(MessageBoxHelper.MessageBoxOwner), Localizer.GetLocalizedText(StringTable.nlv(429725340)), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question, false, System.Windows.Forms.MessageBoxDefaultButton.Button2))
		{
			log += StringTable.nlv(429724049) + System.Environment.NewLine;
			// Only a Yes answer sets Retry and closes the form; No leaves it open.
			DialogResult = System.Windows.Forms.DialogResult.Retry;
			Close();
		}
		log += StringTable.nlv(429724083) + System.Environment.NewLine;
	}

	private void ContactButton_Click(object sender, System.EventArgs e)
	{
		try
		{
			MessageBoxHelper.ohf(this);
		}
		catch (System.Exception)
		{
			MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429724125)), this, default(MessageBoxHelper.MessageBoxOwner), StringTable.nlv(429724158) + Localizer.GetLocalizedText(StringTable.nlv(429724141)), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, false, System.Windows.Forms.MessageBoxDefaultButton.Button2);
		}
	}

	private void SwitchModeButton_Click(object sender, System.EventArgs e)
	{
		log += StringTable.nlv(429723924) + System.Environment.NewLine;
		// When laz is true, this calls lci and shows a notice. Otherwise it asks for confirmation,
		// sets lba(true) and calls lbz: success calls lch, and failure shows a message only when
		// lbz set flag to false.
		if (controller.laz())
		{
			controller.lci(this, true);
			MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429723938)), this, default(MessageBoxHelper.MessageBoxOwner), Localizer.GetLocalizedText(StringTable.nlv(429723991)), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, false, System.Windows.Forms.MessageBoxDefaultButton.Button2);
			log += StringTable.nlv(429724025) + System.Environment.NewLine;
		}
		else
		{
			try
			{
				if (!MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429723812)), this, default(MessageBoxHelper.MessageBoxOwner), Localizer.GetLocalizedText(StringTable.nlv(429723991)), System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.None, false, System.Windows.Forms.MessageBoxDefaultButton.Button2))
				{
					log += StringTable.nlv(429723854) + System.Environment.NewLine;
					return;
				}
				else
				{
					controller.lba(true);
					bool flag = false;
					if (controller.lbz(string.Empty, out flag))
					{
						log += StringTable.nlv(429723881) + System.Environment.NewLine;
						controller.lch(this);
					}
					else if (!flag)
					{
						log += StringTable.nlv(429723655) + System.Environment.NewLine;
						MessageBoxHelper.ohk(Localizer.GetLocalizedText(StringTable.nlv(429723769)), this, default(MessageBoxHelper.MessageBoxOwner), Localizer.GetLocalizedText(StringTable.nlv(429723991)), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.None, false, System.Windows.Forms.MessageBoxDefaultButton.Button2);
					}
				}
			}
			catch (System.Exception ex)
			{
				log = log + ex.ToString() + System.Environment.NewLine;
				// On a form shown with ShowDialog, setting DialogResult to Cancel also closes it.
				DialogResult = System.Windows.Forms.DialogResult.Cancel;
			}
		}
		log += StringTable.nlv(429723748) + System.Environment.NewLine;
	}

	private void ActionDialog_Shown(object sender, System.EventArgs e)
	{
		// Runs once the form is first displayed, repeating the lci call with false whenever laz is
		// true.
		if (controller.laz())
		{
			controller.lci(this, false);
		}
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
	/// Builds the controls. The key box's Enter handler clears its text if it contains the same
	/// table string used as the id box's initial text, and resets its colour to the form's
	/// ForeColor. The cancel button calls DialogController.lbc(true) before closing with Cancel.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(ActionDialog));
		idTextBox = new System.Windows.Forms.TextBox();
		idLabel = new System.Windows.Forms.Label();
		keyLabel = new System.Windows.Forms.Label();
		keyTextBox = new System.Windows.Forms.TextBox();
		detailsTextBox = new System.Windows.Forms.TextBox();
		acceptButton = new System.Windows.Forms.Button();
		cancelButton = new System.Windows.Forms.Button();
		openPageButton = new System.Windows.Forms.Button();
		retryButton = new System.Windows.Forms.Button();
		switchModeButton = new System.Windows.Forms.Button();
		detailsLabel = new System.Windows.Forms.Label();
		contactButton = new System.Windows.Forms.Button();
		SuspendLayout();
		idTextBox.Location = new System.Drawing.Point(127, 16);
		idTextBox.Name = StringTable.nlv(429724604);
		idTextBox.ReadOnly = true;
		idTextBox.Size = new System.Drawing.Size(373, 20);
		idTextBox.TabIndex = 2;
		idTextBox.Text = StringTable.nlv(429725210);
		idTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
		idLabel.AutoSize = true;
		idLabel.Location = new System.Drawing.Point(15, 19);
		idLabel.Name = StringTable.nlv(429724588);
		idLabel.Size = new System.Drawing.Size(106, 13);
		idLabel.TabIndex = 3;
		idLabel.Tag = StringTable.nlv(429724628);
		idLabel.Text = StringTable.nlv(429724664);
		keyLabel.AutoSize = true;
		keyLabel.Location = new System.Drawing.Point(16, 48);
		keyLabel.Name = StringTable.nlv(429724646);
		keyLabel.Size = new System.Drawing.Size(72, 13);
		keyLabel.TabIndex = 4;
		keyLabel.Tag = StringTable.nlv(429724425);
		keyLabel.Text = StringTable.nlv(429724476);
		keyTextBox.AllowDrop = true;
		keyTextBox.Font = new System.Drawing.Font(StringTable.nlv(429724451), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
		keyTextBox.ForeColor = System.Drawing.Color.Blue;
		keyTextBox.Location = new System.Drawing.Point(18, 65);
		keyTextBox.Multiline = true;
		keyTextBox.Name = StringTable.nlv(429724497);
		keyTextBox.Size = new System.Drawing.Size(484, 40);
		keyTextBox.TabIndex = 1;
		keyTextBox.Tag = StringTable.nlv(429724487);
		keyTextBox.Text = StringTable.nlv(429724532);
		keyTextBox.Enter += delegate(object sender, System.EventArgs e)
		{
			log += StringTable.nlv(429725428) + System.Environment.NewLine;
			if (((System.Windows.Forms.TextBox)sender).Text.Contains(StringTable.nlv(429725210)))
			{
				((System.Windows.Forms.TextBox)sender).Text = string.Empty;
				((System.Windows.Forms.TextBox)sender).ForeColor = ForeColor;
			}
		};
		detailsTextBox.Location = new System.Drawing.Point(18, 133);
		detailsTextBox.Multiline = true;
		detailsTextBox.Name = StringTable.nlv(429724294);
		detailsTextBox.ReadOnly = true;
		detailsTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
		detailsTextBox.Size = new System.Drawing.Size(482, 79);
		detailsTextBox.TabIndex = 5;
		acceptButton.Location = new System.Drawing.Point(427, 231);
		acceptButton.Name = StringTable.nlv(429724335);
		acceptButton.Size = new System.Drawing.Size(69, 42);
		acceptButton.TabIndex = 2;
		acceptButton.Tag = StringTable.nlv(429724381);
		acceptButton.Text = StringTable.nlv(429724367);
		acceptButton.UseVisualStyleBackColor = true;
		acceptButton.Click += new System.EventHandler(AcceptButton_Click);
		cancelButton.Location = new System.Drawing.Point(354, 231);
		cancelButton.Name = StringTable.nlv(429724414);
		cancelButton.Size = new System.Drawing.Size(69, 42);
		cancelButton.TabIndex = 0;
		cancelButton.Tag = StringTable.nlv(429724396);
		cancelButton.Text = StringTable.nlv(429724185);
		cancelButton.UseVisualStyleBackColor = true;
		cancelButton.Click += new System.EventHandler(delegate(object sender, System.EventArgs e)
		{
			log += StringTable.nlv(429725388) + System.Environment.NewLine;
			DialogController.lbc(true);
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		});
		openPageButton.Location = new System.Drawing.Point(196, 231);
		openPageButton.Name = StringTable.nlv(429724171);
		openPageButton.Size = new System.Drawing.Size(81, 42);
		openPageButton.TabIndex = 3;
		openPageButton.Tag = StringTable.nlv(429724208);
		openPageButton.Text = StringTable.nlv(429724199);
		openPageButton.UseVisualStyleBackColor = true;
		openPageButton.Click += new System.EventHandler(OpenPageButton_Click);
		retryButton.Location = new System.Drawing.Point(18, 231);
		retryButton.Name = StringTable.nlv(429724226);
		retryButton.Size = new System.Drawing.Size(75, 42);
		retryButton.TabIndex = 2;
		retryButton.Tag = StringTable.nlv(429724277);
		retryButton.Text = StringTable.nlv(429723035);
		retryButton.UseVisualStyleBackColor = true;
		retryButton.Click += new System.EventHandler(RetryButton_Click);
		switchModeButton.Location = new System.Drawing.Point(97, 231);
		switchModeButton.Name = StringTable.nlv(429723021);
		switchModeButton.Size = new System.Drawing.Size(95, 42);
		switchModeButton.TabIndex = 3;
		switchModeButton.Tag = StringTable.nlv(429723042);
		switchModeButton.Text = StringTable.nlv(429723081);
		switchModeButton.UseVisualStyleBackColor = true;
		switchModeButton.Click += new System.EventHandler(SwitchModeButton_Click);
		detailsLabel.AutoSize = true;
		detailsLabel.Location = new System.Drawing.Point(16, 117);
		detailsLabel.Name = StringTable.nlv(429723104);
		detailsLabel.Size = new System.Drawing.Size(77, 13);
		detailsLabel.TabIndex = 6;
		detailsLabel.Tag = StringTable.nlv(429722889);
		detailsLabel.Text = StringTable.nlv(429722930);
		contactButton.Location = new System.Drawing.Point(281, 231);
		contactButton.Name = StringTable.nlv(429722919);
		contactButton.Size = new System.Drawing.Size(69, 42);
		contactButton.TabIndex = 7;
		contactButton.Tag = StringTable.nlv(429722967);
		contactButton.Text = StringTable.nlv(429722946);
		contactButton.UseVisualStyleBackColor = true;
		contactButton.Click += new System.EventHandler(ContactButton_Click);
		AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		ClientSize = new System.Drawing.Size(514, 298);
		ControlBox = false;
		Controls.Add(contactButton);
		Controls.Add(detailsLabel);
		Controls.Add(switchModeButton);
		Controls.Add(openPageButton);
		Controls.Add(cancelButton);
		Controls.Add(retryButton);
		Controls.Add(acceptButton);
		Controls.Add(detailsTextBox);
		Controls.Add(keyLabel);
		Controls.Add(idLabel);
		Controls.Add(keyTextBox);
		Controls.Add(idTextBox);
		FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		Icon = (System.Drawing.Icon)componentResourceManager.GetObject(StringTable.nlv(429725132));
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringTable.nlv(429723006);
		StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
		Tag = StringTable.nlv(429722991);
		Text = StringTable.nlv(429722775);
		Load += new System.EventHandler(ActionDialog_Load);
		Shown += new System.EventHandler(ActionDialog_Shown);
		ResumeLayout(false);
		PerformLayout();
	}
}
