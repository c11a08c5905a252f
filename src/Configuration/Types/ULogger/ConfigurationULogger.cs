using System.Collections.Generic;

namespace Melvitia.Configuration.Types.ULogger
{
    /// <summary>
    /// Configuration of a ULogger.
    /// </summary>
    public class ConfigurationULogger : Configuration
    {
        #region Public properties

        /// <summary>
        /// Device application.
        /// </summary>
        public int DevKind { get; set; }

        /// <summary>
        /// Unique device kind.
        /// </summary>
        public int Kind { get; set; }

        /// <summary>
        /// Serial number in BCD.
        /// </summary>
        public uint SerialNumber { get; set; }

        /// <summary>
        /// Model name.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Device description.
        /// </summary>
        public string DeviceDescription { get; set; }

        /// <summary>
        /// Channels of the device.
        /// </summary>
        public List<ChannelULogger> Channels { get; set; } = new List<ChannelULogger>();

        /// <summary>
        /// Titles of the high states of binary inputs 1-4.
        /// </summary>
        public string[] BinaryStateHighDescriptions { get; set; } = new string[4];

        /// <summary>
        /// Titles of the low states of binary inputs 1-4.
        /// </summary>
        public string[] BinaryStateLowDescriptions { get; set; } = new string[4];

        /// <summary>
        /// Record interval code.
        /// </summary>
        public byte RecordInterval { get; set; }

        /// <summary>
        /// Record mode.
        /// </summary>
        public RecordModeEnum RecordMode { get; set; }

        /// <summary>
        /// Record type.
        /// </summary>
        public RecordTypeULoggerEnum RecordType { get; set; }

        /// <summary>
        /// Unit the device measures temperature in.
        /// </summary>
        public TemperatureUnitEnum TemperatureUnitDefault { get; set; }

        /// <summary>
        /// Atmospheric pressure used where no channel measures it, in hPa.
        /// </summary>
        public float PressureDefaultAtmospheric { get; set; }

        /// <summary>
        /// Pressure type code of the pressure channel, see <see cref="ConfUtils.GetPressUnitEnumFromConfPressType"/>.
        /// </summary>
        public byte PressureUnit { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Gives the state titles of binary channel <paramref name="channel"/>; false when it is not a binary channel.
        /// </summary>
        public bool GetChannelBinaryDescription(byte channel, out string stateH, out string stateL)
        {
            // Both out values must be set before the early return; false always comes with null
            // titles.
            stateH = null;
            stateL = null;
            // When channel numbers repeat, the first match wins. A missing or non-binary channel
            // gives false.
            ChannelULogger configChannel = Channels.Find(x => x.Number == channel);
            if (configChannel == null || !configChannel.IsBinar)
                return false;

            // BinaryInput1State-4State map to indexes 0-3 of the title arrays, so
            // BinaryInput3State (18) gives 2. Any other type on a binary channel falls back to
            // input 1's titles.
            int input = configChannel.Type >= ChannelTypeEnum.BinaryInput1State && configChannel.Type <= ChannelTypeEnum.BinaryInput4State
                ? configChannel.Type - ChannelTypeEnum.BinaryInput1State
                : 0;
            // The arrays can be replaced through their setters, so one shorter than the index
            // throws IndexOutOfRangeException. A null entry is returned as null.
            stateH = BinaryStateHighDescriptions[input];
            stateL = BinaryStateLowDescriptions[input];
            return true;
        }

        #endregion
    }
}
