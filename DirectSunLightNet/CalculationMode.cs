namespace DirectSunLightNet
{
    /// <summary>What CDirectSunLightNet calculates per position.</summary>
    public enum CalculationMode
    {
        luminance_kcd_per_square_meter,
        illuminance_klux
    }
}
