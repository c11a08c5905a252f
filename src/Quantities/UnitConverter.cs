using Melvitia.Configuration.Types;

namespace Melvitia.Quantities
{
    /// <summary>
    /// Converts values between units.
    /// </summary>
    public static class UnitConverter
    {
        /// <summary>
        /// Pascals in one unit of each <see cref="PressureUnitEnum"/>.
        /// </summary>
        private static readonly double[] PASCALS = new double[] { 1, 100, 1000, 100, 133.322387415, 3386.389, 6894.757293 };

        /// <summary>
        /// Converts a temperature, or with <paramref name="difference"/> a temperature difference.
        /// </summary>
        public static float ConvertValue(float value, TemperatureUnitEnum from, TemperatureUnitEnum to, bool difference = false)
        {
            // Equal units return the value unchanged, so the arithmetic below only ever handles
            // Celsius and Fahrenheit in opposite directions.
            if (from == to)
                return value;
            // A difference carries no offset. A difference of 10 °C becomes 18 °F, while a
            // temperature of 10 °C becomes 50 °F.
            float offset = difference ? 0f : 32f;
            if (to == TemperatureUnitEnum.Fahrenheit)
                return value * 9f / 5f + offset;
            // Every target other than Fahrenheit is treated as a Fahrenheit to Celsius conversion.
            return (value - offset) * 5f / 9f;
        }

        /// <summary>
        /// Converts a pressure.
        /// </summary>
        public static float ConvertValue(float value, PressureUnitEnum from, PressureUnitEnum to)
        {
            // PASCALS is indexed by the enum value, so the array order must follow
            // PressureUnitEnum. For example, 1013 in index 1 becomes 101300 Pa, which is 1013
            // again in index 3.
            return (float)(value * PASCALS[(int)from] / PASCALS[(int)to]);
        }
    }
}
