using System.Collections.Generic;

namespace Melvitia.Configuration.Types.Multilogger
{
    /// <summary>
    /// Configuration of a Multilogger.
    /// </summary>
    public class ConfigurationMultiLogger : Configuration
    {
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
        /// Inputs of the device.
        /// </summary>
        public List<DeviceInput> Inputs { get; set; } = new List<DeviceInput>();

        /// <summary>
        /// Channels of the device.
        /// </summary>
        public List<ChannelMultilogger> Channels { get; set; } = new List<ChannelMultilogger>();

        /// <summary>
        /// Title of the low state of binary input A (input 2).
        /// </summary>
        public string BinaryStateFalseDescriptionA { get; set; }

        /// <summary>
        /// Title of the high state of binary input A (input 2).
        /// </summary>
        public string BinaryStateTrueDescriptionA { get; set; }

        /// <summary>
        /// Title of the low state of binary input B (input 3).
        /// </summary>
        public string BinaryStateFalseDescriptionB { get; set; }

        /// <summary>
        /// Title of the high state of binary input B (input 3).
        /// </summary>
        public string BinaryStateTrueDescriptionB { get; set; }

        /// <summary>
        /// Record interval.
        /// </summary>
        public RecordInterval RecordInterval { get; set; }

        /// <summary>
        /// Record type.
        /// </summary>
        public RecordTypeEnum RecordType { get; set; }

        /// <summary>
        /// Record mode.
        /// </summary>
        public RecordModeEnum RecordMode { get; set; }
    }
}
