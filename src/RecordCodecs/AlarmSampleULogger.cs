/*
 * Alarm sample for the uLogger protocol holding twelve device status flags in CommonBools masks
 * 128 through 262144 (bits 7 to 18). The protected constructor lets a derived type choose whether
 * HasAlarmStates is set, while the public one always sets it. EqualsSystemStates compares the
 * flags of two uLogger samples.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;

namespace Melvitia.RecordCodecs
{
    public class AlarmSampleULogger : AlarmSample, IAlarmSampleULogger
    {
        /// <summary>
        /// Masks double from one flag to the next, so 128 is bit 7 and the last flag, 262144, is
        /// bit 18; bits 19 and above are used by ModemSampleULogger.
        /// </summary>
        public bool ExternalPowerError
        {
            get { return CommonBools[128]; }
            set { CommonBools[128] = value; }
        }

        public bool MeasurementError
        {
            get { return CommonBools[256]; }
            set { CommonBools[256] = value; }
        }

        public bool ConfigurationError
        {
            get { return CommonBools[512]; }
            set { CommonBools[512] = value; }
        }

        public bool MemoryLimitExceeded
        {
            get { return CommonBools[1024]; }
            set { CommonBools[1024] = value; }
        }

        public bool MemoryFull
        {
            get { return CommonBools[2048]; }
            set { CommonBools[2048] = value; }
        }

        public bool LowBattery
        {
            get { return CommonBools[4096]; }
            set { CommonBools[4096] = value; }
        }

        public bool EmptyBattery
        {
            get { return CommonBools[8192]; }
            set { CommonBools[8192] = value; }
        }

        public bool ExternalPowerPresent
        {
            get { return CommonBools[16384]; }
            set { CommonBools[16384] = value; }
        }

        public bool OutRS232SignalActive
        {
            get { return CommonBools[32768]; }
            set { CommonBools[32768] = value; }
        }

        public bool RecordingActive
        {
            get { return CommonBools[65536]; }
            set { CommonBools[65536] = value; }
        }

        public bool OpticalAlarmActive
        {
            get { return CommonBools[131072]; }
            set { CommonBools[131072] = value; }
        }

        public bool AcousticAlarmActive
        {
            get { return CommonBools[262144]; }
            set { CommonBools[262144] = value; }
        }

        /// <summary>
        /// ModemSampleULogger calls this with false, so modem samples do not report alarm states.
        /// </summary>
        protected AlarmSampleULogger(bool hasAlarmStates) : base(hasAlarmStates)
        {

        }

        public AlarmSampleULogger() : this(true)
        {
        }
        
        /// <summary>
        /// True only when the argument is an AlarmSampleULogger (or a subclass such as
        /// ModemSampleULogger) and all twelve flags match. The alarm action, the alarm state words,
        /// the time and the channel are not compared, and null or a multilogger sample gives false.
        /// </summary>
        public override bool EqualsSystemStates(AlarmSample sample)
        {
            if (sample is AlarmSampleULogger)
            {
                AlarmSampleULogger si = sample as AlarmSampleULogger;
                return
                    this.ExternalPowerError == si.ExternalPowerError &&
                    this.MeasurementError == si.MeasurementError &&
                    this.ConfigurationError == si.ConfigurationError &&
                    this.MemoryLimitExceeded == si.MemoryLimitExceeded &&
                    this.MemoryFull == si.MemoryFull &&
                    this.LowBattery == si.LowBattery &&
                    this.EmptyBattery == si.EmptyBattery &&
                    this.ExternalPowerPresent == si.ExternalPowerPresent &&
                    this.OutRS232SignalActive == si.OutRS232SignalActive &&
                    this.RecordingActive == si.RecordingActive &&
                    this.OpticalAlarmActive == si.OpticalAlarmActive &&
                    this.AcousticAlarmActive == si.AcousticAlarmActive;
            }
            return false;
        }
    }
}
