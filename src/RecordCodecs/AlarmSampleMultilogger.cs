/*
 * Alarm sample for the multilogger protocol that keeps nine device status flags in CommonBools,
 * one bit each, above the bits the base classes use.
 */
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;

namespace Melvitia.RecordCodecs
{
    public class AlarmSampleMultilogger : AlarmSample, IAlarmSampleMultilogger
    {
        /// <summary>
        /// Each flag below uses the next power of two, from 128 up to 32768, which are bits 7 to 15
        /// of the vector.
        /// </summary>
        public bool ExternalPowerLost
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

        public bool SelfTestError
        {
            get { return CommonBools[1024]; }
            set { CommonBools[1024] = value; }
        }

        public bool MemoryLimitReached
        {
            get { return CommonBools[2048]; }
            set { CommonBools[2048] = value; }
        }

        public bool AlarmOutputActive
        {
            get { return CommonBools[4096]; }
            set { CommonBools[4096] = value; }
        }

        public bool AudioAlarmActive
        {
            get { return CommonBools[8192]; }
            set { CommonBools[8192] = value; }
        }

        public bool EnableSignalActive
        {
            get { return CommonBools[16384]; }
            set { CommonBools[16384] = value; }
        }

        public bool RtcError
        {
            get { return CommonBools[32768]; }
            set { CommonBools[32768] = value; }
        }

        /// <summary>
        /// Passes true so HasAlarmStates is set; the AlarmSample constructor keeps HasAlarms and
        /// HasFluctuation false.
        /// </summary>
        public AlarmSampleMultilogger() : base(true)
        {
        }
        
        /// <summary>
        /// Compares only the nine status flags; Action, the alarm state words, the time and the
        /// channel are ignored. Any argument that is not an AlarmSampleMultilogger, including null
        /// or a uLogger sample with the same bits, yields false.
        /// </summary>
        public override bool EqualsSystemStates(AlarmSample sample)
        {
            if (sample is AlarmSampleMultilogger)
            {
                AlarmSampleMultilogger si = sample as AlarmSampleMultilogger;
                return
                    this.ExternalPowerLost == si.ExternalPowerLost &&
                    this.MeasurementError == si.MeasurementError &&
                    this.ConfigurationError == si.ConfigurationError &&
                    this.SelfTestError == si.SelfTestError &&
                    this.MemoryLimitReached == si.MemoryLimitReached &&
                    this.AlarmOutputActive == si.AlarmOutputActive &&
                    this.AudioAlarmActive == si.AudioAlarmActive &&
                    this.EnableSignalActive == si.EnableSignalActive &&
                    this.RtcError == si.RtcError;
            }
            return false;
        }
    }
}
