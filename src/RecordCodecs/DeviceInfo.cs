using Melvitia.Types;

namespace Melvitia.RecordCodecs
{
    public class DeviceInfo
    {
        public byte[] Firmware { get; set; }

        public string FirmwareHexToString
        {
            get
            {
                return string.Format("{0:X}.{1:X}.{2:X2}", Firmware[0] / 0x10, Firmware[0] % 0x10, Firmware[1]);
            }
        }

        public string FirmwareToString
        {
            get
            {
                return string.Format("{0}.{1}.{2}", Firmware[0] / 0x10, Firmware[0] % 0x10, Firmware[1]);
            }
        }


        public byte[] FirmwareX { get; set; }

        public string FirmwareXHexBinding
        {
            get { return string.Format("{0:X}-{1:X}-{2:X}.{3:X}", FirmwareX[0], FirmwareX[1], FirmwareX[2], FirmwareX[3]); }
        }

        public string FirmwareXToString
        {
            get { return string.Format("{0}-{1}-{2}.{3:D2}", FirmwareX[0], FirmwareX[1], FirmwareX[2], FirmwareX[3]); }
        }
    }
}
