/*
 * Members the instrument controller calls and neither of its renderings declares: predicates on
 * the model and session state, and small accessors, written from their callers.
 */
internal sealed partial class MountController
{
    /// <summary>The step a probe measurement is at.</summary>
    public enum ProbeStep
    {
    }

    /// <summary>The main unit is connected, without an expansion module in use (compare IsSubModelEnabled).</summary>
    public bool IsMainActive()
    {
        return this.IsConnectedCheck(false) && this.deviceModel != LicenseManager.ModelType.MODEL_NONE && !this.isEnabled;
    }

    /// <summary>The instrument has an expansion module.</summary>
    public bool IsExpansionModel()
    {
        return this.deviceSubModel != LicenseManager.ModelType.MODEL_NONE;
    }

    /// <summary>While calibrating, the data is taken raw, without the input-stage offsets.</summary>
    public bool IsCalibrationBypassed()
    {
        return this.isCalibrating;
    }

    /// <summary>The level, in dBm, that band power falls back to when no point is summed.</summary>
    public double GetNoiseFloor()
    {
        return this.floorDbm;
    }

    /// <summary>The unit the stored levels are in: dBm.</summary>
    public TraceData.AmplitudeUnit GetAmplitudeUnit()
    {
        return TraceData.AmplitudeUnit.PEAK_POWER;
    }

    /// <summary>Puts the tracking range back to its lower bound, 23.438 MHz.</summary>
    public void ResetFrequencyRange()
    {
        this.lowLimit = 23.438;
        this.highLimit = 23.438;
    }

    public void SetSuspended(bool value)
    {
        this.isSuspended = value;
    }

    /// <summary>Memory pages of a connected instrument always come masked.</summary>
    public bool IsPlainData()
    {
        return false;
    }

    /// <summary>Whether the hardware's amplitude is fixed; the analysers' is set by their limits.</summary>
    public bool HasFixedAmplitude()
    {
        return false;
    }

    /// <summary>The calibration date as the instrument stores it, without its padding.</summary>
    public string FormatCalibrationDate(string date)
    {
        return date.Trim();
    }
}
