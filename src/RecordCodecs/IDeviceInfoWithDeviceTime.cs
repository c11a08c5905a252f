/*
 * Lets a device info expose a device clock time for reading and writing.
 */
using System;

namespace Melvitia.RecordCodecs
{
    public interface IDeviceInfoWithDeviceTime
    {
        DateTime DeviceTime { get; set; }
    }
}
