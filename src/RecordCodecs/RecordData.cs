/*
 * Container for one decoded record: its devices, channels and samples, device and record
 * information, and the earliest and latest times seen. GetDeviceType gives a type only when there
 * is one device, or several entries sharing one serial number.
 */
using Melvitia.Types;
using System;
using System.Collections.Generic;

namespace Melvitia.RecordCodecs
{
    public class RecordData
    {
        public DateTime MinDateTime { get; set; }
        public DateTime MaxDateTime { get; set; }

        public List<Device> Devices { get; private set; }
        public List<Channel> Channels { get; private set; }
        public List<Sample> Samples { get; private set; }

        public DeviceInfo DeviceInfo { get; set; }
        public RecordInformation RecordInfo { get; set; }

        public RecordData()
        {
            // These start inverted, with Min at DateTime.MaxValue and Max at DateTime.MinValue, so
            // the first time compared replaces both; Clear restores the same state.
            MinDateTime = DateTime.MaxValue;
            MaxDateTime = DateTime.MinValue;

            Devices = new List<Device>();
            Channels = new List<Channel>();
            Samples = new List<Sample>();

            DeviceInfo = null;
            RecordInfo = null;
        }

        /// <summary>
        /// With no devices this returns false and null. With several, the first serial number is
        /// the reference: serials 100, 100, 100 give true and the first entry, while 100, 101 give
        /// false.
        /// </summary>
        private bool HasOnlyOneDevice(out Device device)
        {
            if (Devices.Count == 1)
            {
                device = Devices[0];
                return true;
            }

            if (Devices.Count > 1)
            {
                bool equal = true;
                int? snFix = null;

                foreach (Device item in Devices)
                {
                    if (snFix == null)
                        snFix = item.SerialNumber;
                    else
                        equal = equal && (item.SerialNumber == snFix);
                }

                if (equal)
                {
                    device = Devices[0];
                    return true;
                }
            }

            device = null;
            return false;

        }

        /// <summary>
        /// DeviceInfo and RecordInfo are left unchanged.
        /// </summary>
        public void Clear()
        {
            MinDateTime = DateTime.MaxValue;
            MaxDateTime = DateTime.MinValue;

            Samples.Clear();
            Channels.Clear();
            Devices.Clear();
        }

        public DevType GetDeviceType()
        {
            if (HasOnlyOneDevice(out Device device))
                return device.Type;

            return DevType.Unknown;
        }
    }
}
