/*
 * Plain data holder for one recorded device: identity, type, kind numbers, serial number, names
 * and its parsed configuration. Channels find it by matching Channel.DeviceId to Id.
 */
using Melvitia.Configuration.Types;
using Melvitia.Types;

namespace Melvitia.RecordCodecs
{
    public class Device
    {
        public int Id { get; set; }
        public DevType Type { get; set; }

        public int KindActual { get; set; }
        public int KindUnique { get; set; }
        public int SerialNumber { get; set; }

        public string ModelName { get; set; }
        public string Description { get; set; }

        public Configuration.Types.Configuration Config { get; set; }
    }
}
