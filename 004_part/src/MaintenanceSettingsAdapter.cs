/*
 * Wraps the maintenance settings of the parent jq so callers can read and set deadline,
 * exclusivity and period, with change notification. v3Settings is taken from the parent at
 * construction. It is created through the parent's CreateMaintenanceSettings only when a setter
 * receives a non-default value, so writing defaults to a task that has no settings object leaves
 * it without one. Getters report the defaults (zero span, false) while no settings object exists.
 * Every setter needs a parent and raises PropertyChanged afterwards. Dispose releases the settings
 * COM object.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

/// <summary>
/// A class representing the maintenance settings of a scheduled task.
/// </summary>
[XmlType(IncludeInSchema = false)]
[Note]
internal sealed class MaintenanceSettingsAdapter : IDisposable, INotifyPropertyChanged
{
    /// <summary>
    /// The parent given at construction may be null. In that case every setter throws qx and
    /// nothing is ever read.
    /// </summary>
    private readonly jq ts;
    private te v3Settings;

    internal MaintenanceSettingsAdapter([Metadata] jq v2Parent)
    {
        ts = v2Parent;
        // With a null parent, v3Settings stays null, so the getters return defaults.
        if (ts != null)
            v3Settings = ts.MaintenanceSettings;
    }

    /// <summary>Occurs when a property value changes.</summary>
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>Gets or sets the maintenance deadline. <see cref="TimeSpan.Zero"/> means no deadline.</summary>
    [DefaultValue(typeof(TimeSpan), "00:00:00")]
    public TimeSpan Deadline
    {
        get
        {
            if (v3Settings == null)
                return TimeSpan.Zero;
            return Task.ipi(v3Settings.Deadline);
        }
        set
        {
            if (this.ts != null)
            {
                // A zero deadline is not stored when there is no settings object, so no object is
                // created just to hold the default. For example, setting TimeSpan.Zero here leaves
                // v3Settings null, and Deadline still reads zero.
                if (v3Settings == null && value != TimeSpan.Zero)
                    v3Settings = this.ts.CreateMaintenanceSettings();
                // Checked again because the branch above leaves it null when the value was the
                // default.
                if (v3Settings != null)
                    v3Settings.Deadline = Task.ipj(value);
            }
            else
                throw new qx(Microsoft.Win32.TaskScheduler.TaskCompatibility.V2_2);
            // Raised even when nothing was stored, as long as a parent exists.
            NotifyPropertyChanged("Deadline");
        }
    }

    /// <summary>Gets or sets a value indicating whether the maintenance runs exclusively.</summary>
    [DefaultValue(false)]
    public bool Exclusive
    {
        get => v3Settings != null && v3Settings.Exclusive;
        set
        {
            if (this.ts != null)
            {
                // Only true creates the settings object, because false is already the default
                // reading.
                if (v3Settings == null && value)
                    v3Settings = this.ts.CreateMaintenanceSettings();
                if (v3Settings != null)
                    v3Settings.Exclusive = value;
            }
            else
                throw new qx(Microsoft.Win32.TaskScheduler.TaskCompatibility.V2_2);
            NotifyPropertyChanged("Exclusive");
        }
    }

    /// <summary>Gets or sets the maintenance period.</summary>
    [DefaultValue(typeof(TimeSpan), "00:00:00")]
    public TimeSpan Period
    {
        get
        {
            if (v3Settings == null)
                return TimeSpan.Zero;
            return Task.ipi(v3Settings.Period);
        }
        set
        {
            if (this.ts != null)
            {
                if (v3Settings == null && value != TimeSpan.Zero)
                    v3Settings = this.ts.CreateMaintenanceSettings();
                if (v3Settings != null)
                    v3Settings.Period = Task.ipj(value);
            }
            else
                throw new qx(Microsoft.Win32.TaskScheduler.TaskCompatibility.V2_2);
            NotifyPropertyChanged("Period");
        }
    }

    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
    /// </summary>
    public void Dispose()
    {
        // Only the settings object is released; the parent ts is not. v3Settings is not cleared
        // afterwards, so it still refers to the released object.
        if (v3Settings != null)
            System.Runtime.InteropServices.Marshal.ReleaseComObject(v3Settings);
    }

    /// <summary>Returns a <see cref="String"/> that represents the current <see cref="MaintenanceSettingsAdapter"/> instance.</summary>
    /// <returns>A <see cref="String"/> that represents the current <see cref="MaintenanceSettingsAdapter"/> instance.</returns>
    public override string ToString()
    {
        if (v3Settings == null)
            return base.ToString();
        // Falls back to the plain type name when no settings object exists.
        return hf.dle(this);
    }

    /// <summary>
    /// True only when a settings object exists and it has a non-null period or deadline, or is
    /// exclusive.
    /// </summary>
    internal bool HasAnySetting() => v3Settings != null && (v3Settings.Period != null || v3Settings.Deadline != null || v3Settings.Exclusive);

    /// <summary>
    /// With no subscribers, the null-conditional call does nothing.
    /// </summary>
    private void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
