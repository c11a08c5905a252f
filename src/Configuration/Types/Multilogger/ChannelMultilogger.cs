using System.Collections.Generic;

namespace Melvitia.Configuration.Types.Multilogger
{
    /// <summary>
    /// A channel of a Multilogger configuration.
    /// </summary>
    public class ChannelMultilogger
    {
        #region Nested types

        /// <summary>
        /// Kind of data a channel records, from the probe on its input.
        /// </summary>
        public enum DataTypeEnum
        {
            /// <summary>
            /// UNKNOWN is last, so an unassigned DataTypeEnum reads as ANALOG.
            /// </summary>
            ANALOG,
            BINARY,
            UNKNOWN,
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Channel number (1-16).
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Number of the input the channel measures.
        /// </summary>
        public int Input { get; set; }

        /// <summary>
        /// True when the channel is recorded.
        /// </summary>
        public bool Recording { get; set; }

        /// <summary>
        /// Channel description (quantity or signal name).
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Physical unit of the values.
        /// </summary>
        public string PhysicalUnit { get; set; }

        /// <summary>
        /// Decimal places shown.
        /// </summary>
        public byte Decimals { get; set; }

        /// <summary>
        /// The channel's alarms.
        /// </summary>
        public List<AlarmMultilogger> Alarms { get; set; } = new List<AlarmMultilogger>();

        #endregion

        #region Public methods

        /// <summary>
        /// Kind of data of the channel: binary or analog after the probe of its input, unknown without an input.
        /// </summary>
        public DataTypeEnum GetDataType(List<DeviceInput> inputs)
        {
            // When input numbers repeat, the first matching input wins. A null inputs list throws,
            // while a number absent from the list gives UNKNOWN.
            DeviceInput input = inputs.Find(x => x.Number == Input);
            if (input == null)
                return DataTypeEnum.UNKNOWN;
            return input.IsProbeBinary ? DataTypeEnum.BINARY : DataTypeEnum.ANALOG;
        }

        #endregion
    }
}
