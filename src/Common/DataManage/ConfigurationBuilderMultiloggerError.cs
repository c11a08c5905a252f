namespace Melvitia.Common.DataManage
{
    /// <summary>
    /// Why a Multilogger configuration could not be decoded.
    /// </summary>
    public enum ConfigurationBuilderMultiloggerError
    {
        /// <summary>
        /// Decoded.
        /// </summary>
        None,

        /// <summary>
        /// The configuration is missing or not 65536 bytes long.
        /// </summary>
        InvalidLength,
    }
}
