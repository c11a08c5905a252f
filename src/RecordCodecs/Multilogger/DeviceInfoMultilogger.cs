using System;
using Melvitia.RecordCodecs;
using Melvitia.Types;

namespace Melvitia.RecordCodecs.Multilogger
{
    /// <summary>
    /// Device state snapshot from a multilogger. DeviceTime comes from IDeviceInfoWithDeviceTime;
    /// the other members extend DeviceInfo.
    /// </summary>
    public class DeviceInfoMultilogger : DeviceInfo, IDeviceInfoWithDeviceTime
    {
        /// <summary>
        /// The state of the communication board
        /// </summary>
        public byte SCom { get; set; }

        /// <summary>
        /// Number of configurations
        /// </summary>
        public byte NConf { get; set; }

        /// <summary>
        /// Set-up action
        /// </summary>
        public byte SetupAct { get; set; }

        /// <summary>
        /// 300mV supply voltage
        /// </summary>
        public byte Slf300mV { get; set; }

        /// <summary>
        /// 9 V battery supply voltage 
        /// </summary>
        public byte SlfBat { get; set; }

        /// <summary>
        /// Internal temperature (in degree Celsius)
        /// </summary>
        public FloatAndStateCommon IntTem { get; set; }

        /// <summary>
        /// Alarm states per analog channel
        /// </summary>
        public byte[] AState { get; set; }

        /// <summary>
        /// Memory usage (in per mille)
        /// </summary>
        public byte RamOccP { get; set; }

        /// <summary>
        /// Clock value read from the device. It satisfies IDeviceInfoWithDeviceTime.
        /// </summary>
        public DateTime DeviceTime { get; set; }

        /// <summary>
        /// Global alarm states for the 16 first channels (max 24 channels)
        /// </summary>
        public ushort Alarm1 { get; set; }

        /// <summary>
        /// Global alarm states for channels in positions 16-23
        /// </summary>
        public ushort Alarm2 { get; set; }

        public FloatAndStateCommon MValueTS { get; set; }

        /// <summary>
        /// Auxiliary data (single byte)
        /// </summary>
        public byte Aux0 { get; set; }

        /// <summary>
        /// Auxiliary data (single byte)
        /// </summary>
        public byte Aux1 { get; set; }

        /// <summary>
        /// This has no initializer, so it stays null until assigned, as AState does.
        /// </summary>
        public DisplayValue[] Values { get; set; }

        /// <summary>
        /// These are separate from DeviceTime and hold DateTime.MinValue until set.
        /// </summary>
        public DateTime StartPCRecTime { get; set; }
        public DateTime EndPCRecTime { get; set; }
    }
}
