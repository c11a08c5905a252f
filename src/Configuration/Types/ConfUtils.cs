namespace Melvitia.Configuration.Types
{
    /// <summary>
    /// Reads the codes of device configurations.
    /// </summary>
    public static class ConfUtils
    {
        /// <summary>
        /// Pressure units of the ULogger pressure type codes 0-6.
        /// </summary>
        private static readonly PressureUnitEnum[] PRESSURE_UNITS = new PressureUnitEnum[]
        {
            PressureUnitEnum.hPa, PressureUnitEnum.kPa, PressureUnitEnum.mbar, PressureUnitEnum.mmHg,
            PressureUnitEnum.inHg, PressureUnitEnum.psi, PressureUnitEnum.Pa
        };

        /// <summary>
        /// True for a channel that measures temperature.
        /// </summary>
        public static bool IsULoggerTemperatureChannel(ChannelTypeEnum type)
        {
            return type == ChannelTypeEnum.Temperature;
        }

        /// <summary>
        /// True for a channel that measures relative humidity.
        /// </summary>
        public static bool IsULoggerRHChannel(ChannelTypeEnum type)
        {
            return type == ChannelTypeEnum.RelativeHumidity;
        }

        /// <summary>
        /// True for a channel that measures atmospheric pressure.
        /// </summary>
        public static bool IsULoggerPressureChannel(ChannelTypeEnum type)
        {
            return type == ChannelTypeEnum.AtmosphericPressure;
        }

        /// <summary>
        /// Unit of a ULogger pressure type code: 0 hPa, 1 kPa, 2 mbar, 3 mmHg, 4 inHg, 5 psi, 6 Pa; others hPa.
        /// </summary>
        public static PressureUnitEnum GetPressUnitEnumFromConfPressType(byte pressureType)
        {
            // The type code is the index, so PRESSURE_UNITS must keep code order. For example, 3
            // gives mmHg, and 9 or any code up to 255 gives hPa instead of throwing.
            return pressureType < PRESSURE_UNITS.Length ? PRESSURE_UNITS[pressureType] : PressureUnitEnum.hPa;
        }
    }
}
