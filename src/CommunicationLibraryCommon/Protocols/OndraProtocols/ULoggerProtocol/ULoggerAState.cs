/*
 * Names all 16 bits of the ULogger status word. OndraProtoAStateHelper.ULogger drops the four
 * binary-input bits, 0x0001 to 0x0008, when it compares words, and copies the other twelve into an
 * IAlarmSampleULogger.
 */
using System;

namespace Melvitia.CommunicationLibraryCommon.Protocols.OndraProtocols.ULoggerProtocol
{
    /// <summary>
    /// Bits of the ULogger status word (A-state).
    /// </summary>
    [Flags]
    public enum ULoggerAState : ushort
    {
        BinaryInput1 = 0x0001,
        BinaryInput2 = 0x0002,
        BinaryInput3 = 0x0004,
        BinaryInput4 = 0x0008,
        /// <summary>
        /// First bit after the four inputs, and the first one compared.
        /// </summary>
        ExternalPowerError = 0x0010,
        MeasurementError = 0x0020,
        ConfigurationError = 0x0040,
        MemoryLimitExceeded = 0x0080,
        MemoryFull = 0x0100,
        LowBattery = 0x0200,
        EmptyBattery = 0x0400,
        ExternalPowerPresent = 0x0800,
        OutRS232SignalActive = 0x1000,
        RecordingActive = 0x2000,
        OpticalAlarmActive = 0x4000,
        AcousticAlarmActive = 0x8000,
    }
}
