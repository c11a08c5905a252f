namespace Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol
{
    /// <summary>
    /// Sections of the WebSensor-2 configuration memory.
    /// </summary>
    public enum WebS2ConfSection
    {
        /// <summary>
        /// Factory (administration) data.
        /// </summary>
        WEBS2_AB,

        /// <summary>
        /// Calibration.
        /// </summary>
        WEBS2_CAL,

        /// <summary>
        /// General settings.
        /// </summary>
        WEBS2_GENERAL,

        /// <summary>
        /// Network settings.
        /// </summary>
        WEBS2_LAN,

        /// <summary>
        /// The 8 channels.
        /// </summary>
        WEBS2_CHANN,

        /// <summary>
        /// Communication settings.
        /// </summary>
        WEBS2_COMM,

        /// <summary>
        /// All the user settings: general, network, channels and communication.
        /// </summary>
        WEBS2_VALUES,
    }
}
