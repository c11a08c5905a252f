/*
 * Carries settable properties with no behaviour of its own: seventeen single-byte values, a byte
 * array, a DisplayValue array, three DateTime values and one FloatAndStateCommon. It extends
 * DeviceInfo and implements IDeviceInfoWithDeviceTime. It declares no constructor, so both arrays
 * start null, every byte starts at zero and every DateTime starts at its default.
 */
using System;
using Melvitia.Types;

namespace Melvitia.RecordCodecs.ULogger
{
    public class DeviceInfoULogger : DeviceInfo, IDeviceInfoWithDeviceTime
    {
        public Byte SCom { get; set; }

        public Byte NConf { get; set; }

        public Byte SetupAct { get; set; }

        public Byte SwAPI { get; set; }

        public Byte SlfBat { get; set; }

        public byte[] AState { get; set; }

        public Byte MemOccP { get; set; }

        public DateTime DeviceTime { get; set; }

        public Byte Alarm1 { get; set; }

        public Byte Alarm2 { get; set; }

        public Byte BattP { get; set; }

        public Byte Aux0 { get; set; }

        public Byte Aux1 { get; set; }

        public Byte DevON { get; set; }

        public DisplayValue[] Values { get; set; }

        public DateTime StartPCRecTime { get; set; }

        public DateTime EndPCRecTime { get; set; }

        public FloatAndStateCommon IntTemp { get; set; }

        public Byte PgH { get; set; }

        public Byte PgL { get; set; }

        public Byte A2 { get; set; }

        public Byte A1 { get; set; }

        public Byte A0 { get; set; }
    }
}
