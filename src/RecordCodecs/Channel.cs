/*
 * Base description of a recorded channel, tied to its device by DeviceId. FindDevice returns the
 * first device in the list whose Id equals DeviceId, or null when none matches.
 */
using Melvitia.Types;
using System.Collections.Generic;

namespace Melvitia.RecordCodecs
{
    public abstract class Channel
    {
        public abstract DataTypeEnum DataType { get; }

        public int Id { get; set; }

        public int DeviceId { get; set; }
        public DevType DeviceType { get; set; }

        public int PhysicalNumber { get; set; }
        public int InputNumber { get; set; }

        public string Description { get; set; }


        public Device FindDevice(List<Device> devices)
        {
            return devices.Find(x => x.Id == DeviceId);
        }
    }
}
