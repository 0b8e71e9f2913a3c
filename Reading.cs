/// <summary>
/// Mutable holder for two doubles and a text label, with a copy method. Both numbers start at zero
/// and the label starts as an empty string.
/// </summary>
internal sealed class Reading
{
    private double _LongitudinalValue = 0.0;

    private string _SituationText = string.Empty;

    private double _LateralValue = 0.0;

    public Reading()
    {
        _LongitudinalValue = 0.0;
        _LateralValue = 0.0;
    }

    public double GetPrimaryValue()
    {
        return _LongitudinalValue;
    }

    public void SetPrimaryValue(double value)
    {
        _LongitudinalValue = value;
    }

    public string GetLabel()
    {
        return _SituationText;
    }

    public void SetLabel(string value)
    {
        _SituationText = value;
    }

    public double GetSecondaryValue()
    {
        return _LateralValue;
    }

    public void SetSecondaryValue(double value)
    {
        _LateralValue = value;
    }

    public Reading Clone()
    {
        Reading reading = new Reading();
        reading.SetPrimaryValue(GetPrimaryValue());
        // A null label becomes an empty string in the copy, so a clone never carries null even
        // after SetLabel(null).
        reading.SetLabel(GetLabel() ?? string.Empty);
        reading.SetSecondaryValue(GetSecondaryValue());
        return reading;
    }
}
