using System.Collections.Generic;

namespace Melvitia.Configuration.Types.ULogger
{
    /// <summary>
    /// A channel of a ULogger configuration.
    /// </summary>
    public class ChannelULogger
    {
        /// <summary>
        /// Channel number (1-8).
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// True for a binary channel.
        /// </summary>
        public bool IsBinar { get; set; }

        /// <summary>
        /// Number of the input the channel measures.
        /// </summary>
        public int InputNumber { get; set; }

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
        /// True when the channel is recorded.
        /// </summary>
        public bool Recording { get; set; }

        /// <summary>
        /// True when the channel is measured.
        /// </summary>
        public bool Measuring { get; set; }

        /// <summary>
        /// What the channel measures.
        /// </summary>
        public ChannelTypeEnum Type { get; set; }

        /// <summary>
        /// The channel's alarms.
        /// </summary>
        public List<AlarmULogger> Alarms { get; set; } = new List<AlarmULogger>();
    }
}
