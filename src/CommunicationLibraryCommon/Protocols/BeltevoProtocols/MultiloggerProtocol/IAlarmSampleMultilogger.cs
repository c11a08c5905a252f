namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.MultiloggerProtocol
{
    /// <summary>
    /// System states of a Multilogger, as its status word carries them.
    /// </summary>
    public interface IAlarmSampleMultilogger
    {
        /// <summary>
        /// Each property mirrors the MultiloggerAState bit of the same name. The two binary input
        /// bits have no property.
        /// </summary>
        bool ExternalPowerLost { get; set; }
        bool MeasurementError { get; set; }
        bool ConfigurationError { get; set; }
        bool SelfTestError { get; set; }
        bool MemoryLimitReached { get; set; }
        bool AlarmOutputActive { get; set; }
        bool AudioAlarmActive { get; set; }
        bool EnableSignalActive { get; set; }
        bool RtcError { get; set; }
    }
}
