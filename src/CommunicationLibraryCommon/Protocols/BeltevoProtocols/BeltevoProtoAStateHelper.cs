using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols
{
    /// <summary>
    /// Reads the status words (A-states) of the Beltevo protocol devices.
    /// </summary>
    public static class BeltevoProtoAStateHelper
    {
        /// <summary>
        /// Multilogger status word.
        /// </summary>
        public static class Multilogger
        {
            /// <summary>
            /// Bits that are system states; the binary input bits are not.
            /// </summary>
            private const ushort ALARM_FLAGS = (ushort)~(MultiloggerAState.BinaryInput2 | MultiloggerAState.BinaryInput3);

            /// <summary>
            /// True when the system-state bits of both status words are equal.
            /// </summary>
            public static bool CompareAStateAlarmFlags(ushort oldAState, ushort newAState)
            {
                // Masking drops the binary input bits, so a change of input 2 or 3 alone compares
                // equal. For example, 0x0005 and 0x0004 are equal, but 0x0005 and 0x0001 are not.
                return (oldAState & ALARM_FLAGS) == (newAState & ALARM_FLAGS);
            }

            /// <summary>
            /// Sets the system states of <paramref name="sample"/> from the status word.
            /// </summary>
            public static void FillAlarmSampleFromAState(ushort aState, IAlarmSampleMultilogger sample)
            {
                // Bits the enum does not name are ignored. Every property is set, true or false,
                // so no earlier value of the sample survives.
                MultiloggerAState s = (MultiloggerAState)aState;
                sample.ExternalPowerLost = s.HasFlag(MultiloggerAState.ExternalPowerLost);
                sample.MeasurementError = s.HasFlag(MultiloggerAState.MeasurementError);
                sample.ConfigurationError = s.HasFlag(MultiloggerAState.ConfigurationError);
                sample.SelfTestError = s.HasFlag(MultiloggerAState.SelfTestError);
                sample.MemoryLimitReached = s.HasFlag(MultiloggerAState.MemoryLimitReached);
                sample.AlarmOutputActive = s.HasFlag(MultiloggerAState.AlarmOutputActive);
                sample.AudioAlarmActive = s.HasFlag(MultiloggerAState.AudioAlarmActive);
                sample.EnableSignalActive = s.HasFlag(MultiloggerAState.EnableSignalActive);
                sample.RtcError = s.HasFlag(MultiloggerAState.RtcError);
            }
        }
    }
}
