namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Temperature unit.
    /// </summary>
    public enum TemperatureUnitEnum
    {
        /// <summary>
        /// Celsius is 0, the value of an unassigned TemperatureUnitEnum.
        /// </summary>
        Celsius,
        Fahrenheit,
    }
}
