/*
 * Names the bits of the Multilogger status word. BeltevoProtoAStateHelper ignores the two
 * binary-input bits when it compares words, and copies the other nine into an
 * IAlarmSampleMultilogger.
 */
using System;

namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    /// <summary>
    /// Bits of the Multilogger status word (A-state).
    /// </summary>
    [Flags]
    public enum MultiloggerAState : ushort
    {
        BinaryInput2 = 0x0001,
        BinaryInput3 = 0x0002,
        ExternalPowerLost = 0x0004,
        MeasurementError = 0x0008,
        ConfigurationError = 0x0010,
        SelfTestError = 0x0020,
        MemoryLimitReached = 0x0040,
        AlarmOutputActive = 0x0080,
        AudioAlarmActive = 0x0100,
        EnableSignalActive = 0x0200,
        RtcError = 0x0400,
    }
}
