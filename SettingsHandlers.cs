internal sealed class SettingsHandlers
{

	public SettingsHandlers()
	{
	}

	private void Settings_SettingChanging(object sender, System.Configuration.SettingChangingEventArgs e)
	{
	}

	private void Settings_SettingsSaving(object sender, System.ComponentModel.CancelEventArgs e)
	{
	}


}
