namespace FlowCalc.Data
{
    /// <summary>
    /// Sensor types in the order of the sensor combo: the combo is built from this enum and its
    /// index is cast back, so the values run from 0 without gaps.
    /// </summary>
    public enum E_SENS_TYP
    {
        VA500,
        VA520,
        VA521,
        VA525,
        VA550,
        VA570,
        VA571,
        VD500_550,
        VD520_570
    }

    /// <summary>
    /// Measuring ranges of the VA sensors, in the order of the subtype combo.
    /// </summary>
    public enum E_SUB_TYP
    {
        STANDARD,
        MAX,
        HIGHSPEED,
        LOWFLOW
    }

    /// <summary>
    /// Measuring ranges of the VD sensors, in the order of the second subtype combo.
    /// </summary>
    public enum E_SUB_TYP_2
    {
        HIGHSPEED,
        ULTRASPEED,
        DIFFPRESS
    }

    /// <summary>
    /// Nominal pipe sizes; D1Z25 is 1 1/4", D0Z38 is 3/8" and so on.
    /// </summary>
    public enum E_DIA_TYP
    {
        UNDEF,
        USERDEF,
        D0Z25,
        D0Z38,
        D0Z5,
        D0Z75,
        D1Z,
        D1Z25,
        D1Z5,
        D2Z,
        D2Z5,
        D3Z,
        D4Z,
        D5Z,
        D6Z,
        D8Z,
        D10Z,
        D12Z
    }
}
