/*
 * Holds the device and service times and the automatic start day, hour and minute that
 * CodecRSLogger reads from a device info block. The defaults are default DateTime values and day 1
 * at 00:00.
 */
using System;
using Melvitia.Types;

namespace Melvitia.RecordCodecs.RSLogger
{
    public class DeviceInfoRSLogger : DeviceInfo
    {
        public DateTime DateTimeInDevice { get; set; }

        public DateTime DateTimeInCommService { get; set; }

        public byte AutomaticStartDay { get; set; }

        public byte AutomaticStartHour { get; set; }

        public byte AutomaticStartMinute { get; set; }

        public DateTime AutomaticStartTime => GetAutomaticStartTime();

        public DeviceInfoRSLogger()
        {
            this.DateTimeInDevice = new DateTime();
            this.DateTimeInCommService = new DateTime();

            this.AutomaticStartDay = 1;
            this.AutomaticStartHour = 0;
            this.AutomaticStartMinute = 0;
        }

        /// <summary>
        /// Combines the current local year and month with the stored day, hour and minute, with
        /// seconds set to zero. A day not in the current month, such as 31 in a 30-day month, makes
        /// the DateTime constructor throw ArgumentOutOfRangeException.
        /// </summary>
        private DateTime GetAutomaticStartTime()
        {
            DateTime currentTime = DateTime.Now;
            return new DateTime(currentTime.Year, currentTime.Month, 
                this.AutomaticStartDay, this.AutomaticStartHour, this.AutomaticStartMinute, 0);
        }
    }
}
