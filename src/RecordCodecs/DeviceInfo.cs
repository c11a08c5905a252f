/*
 * Firmware identifiers of a device, each with two formatted views. Firmware needs at least two
 * bytes, and its first byte is split into high and low nibbles, so {0x23, 7} yields the arguments
 * 2, 3 and 7. FirmwareX needs at least four bytes, all passed unchanged. The two properties of
 * each pair differ only in their format string.
 */
using Melvitia.Types;
using Melvitia.RecordCodecs.Constants;

namespace Melvitia.RecordCodecs
{
    public class DeviceInfo
    {
        public byte[] Firmware { get; set; }

        public string FirmwareHexToString
        {
            get
            {
                return string.Format(StrConst.FmtFWHexToString, Firmware[0] / 0x10, Firmware[0] % 0x10, Firmware[1]);
            }
        }

        public string FirmwareToString
        {
            get
            {
                return string.Format(StrConst.FmtFWToString, Firmware[0] / 0x10, Firmware[0] % 0x10, Firmware[1]);
            }
        }


        public byte[] FirmwareX { get; set; }

        public string FirmwareXHexBinding
        {
            get { return string.Format(StrConst.FmtFWHexBinding, FirmwareX[0], FirmwareX[1], FirmwareX[2], FirmwareX[3]); }
        }

        public string FirmwareXToString
        {
            get { return string.Format(StrConst.FmtFWBinding, FirmwareX[0], FirmwareX[1], FirmwareX[2], FirmwareX[3]); }
        }
    }
}
