/*
 * OndraProtoAStateHelper.ULogger.FillAlarmSampleFromAState overwrites all twelve properties, each
 * from the ULoggerAState bit of the same name; the four binary-input bits have no property here.
 */
namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.ULoggerProtocol
{
    /// <summary>
    /// System states of a ULogger, as its status word carries them.
    /// </summary>
    public interface IAlarmSampleULogger
    {
        /// <summary>
        /// Set from bit 0x0010, the lowest bit above the binary inputs.
        /// </summary>
        bool ExternalPowerError { get; set; }
        bool MeasurementError { get; set; }
        bool ConfigurationError { get; set; }
        bool MemoryLimitExceeded { get; set; }
        bool MemoryFull { get; set; }
        bool LowBattery { get; set; }
        bool EmptyBattery { get; set; }
        bool ExternalPowerPresent { get; set; }
        bool OutRS232SignalActive { get; set; }
        bool RecordingActive { get; set; }
        bool OpticalAlarmActive { get; set; }
        bool AcousticAlarmActive { get; set; }
    }
}
