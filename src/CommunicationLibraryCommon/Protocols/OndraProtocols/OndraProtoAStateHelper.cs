using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol;
using Melvitia.CommunicationLibraryCommon.Protocols.OndraProtocols.ULoggerProtocol;

namespace Melvitia.CommunicationLibraryCommon.Protocols.OndraProtocols
{
    /// <summary>
    /// Reads the status words (A-states) of the Ondra protocol devices.
    /// </summary>
    public static class OndraProtoAStateHelper
    {
        /// <summary>
        /// ULogger status word.
        /// </summary>
        public static class ULogger
        {
            /// <summary>
            /// Bits that are system states; the binary input bits are not.
            /// </summary>
            private const ushort ALARM_FLAGS = (ushort)~(ULoggerAState.BinaryInput1 | ULoggerAState.BinaryInput2
                | ULoggerAState.BinaryInput3 | ULoggerAState.BinaryInput4);

            /// <summary>
            /// True when the system-state bits of both status words are equal.
            /// </summary>
            public static bool CompareAStateAlarmFlags(ushort oldAState, ushort newAState)
            {
                // Inputs 1-4 are the low four bits, so 0x001F and 0x0010 compare equal. All 16
                // bits are named, so every other bit takes part in the comparison.
                return (oldAState & ALARM_FLAGS) == (newAState & ALARM_FLAGS);
            }

            /// <summary>
            /// Sets the system states of <paramref name="sample"/> from the status word.
            /// </summary>
            public static void FillAlarmSampleFromAState(ushort aState, IAlarmSampleULogger sample)
            {
                // Every property is set, true or false, so the sample holds only what this word
                // says. The four input bits set nothing.
                ULoggerAState s = (ULoggerAState)aState;
                sample.ExternalPowerError = s.HasFlag(ULoggerAState.ExternalPowerError);
                sample.MeasurementError = s.HasFlag(ULoggerAState.MeasurementError);
                sample.ConfigurationError = s.HasFlag(ULoggerAState.ConfigurationError);
                sample.MemoryLimitExceeded = s.HasFlag(ULoggerAState.MemoryLimitExceeded);
                sample.MemoryFull = s.HasFlag(ULoggerAState.MemoryFull);
                sample.LowBattery = s.HasFlag(ULoggerAState.LowBattery);
                sample.EmptyBattery = s.HasFlag(ULoggerAState.EmptyBattery);
                sample.ExternalPowerPresent = s.HasFlag(ULoggerAState.ExternalPowerPresent);
                sample.OutRS232SignalActive = s.HasFlag(ULoggerAState.OutRS232SignalActive);
                sample.RecordingActive = s.HasFlag(ULoggerAState.RecordingActive);
                sample.OpticalAlarmActive = s.HasFlag(ULoggerAState.OpticalAlarmActive);
                sample.AcousticAlarmActive = s.HasFlag(ULoggerAState.AcousticAlarmActive);
            }
        }
    }
}
