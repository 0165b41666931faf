namespace FenteRel.CSD.UI
{
    /// <summary>
    /// Top of the speedometer's RPM scale; each value is the RPM it stands for.
    /// </summary>
    public enum RPMPresets
    {
        RPM1 = 1000,
        RPM2 = 2000,
        RPM3 = 3000,
        RPM4 = 4000,
        RPM5 = 5000,
        RPM6 = 6000,
        RPM7 = 7000,
        RPM8 = 8000
    }
}
