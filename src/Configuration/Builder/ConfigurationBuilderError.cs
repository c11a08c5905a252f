namespace Melvitia.Configuration.Builder
{
    /// <summary>
    /// Why a configuration could not be decoded.
    /// </summary>
    public enum ConfigurationBuilderError
    {
        /// <summary>
        /// Decoded.
        /// </summary>
        None,

        /// <summary>
        /// The data is missing or shorter than the configuration.
        /// </summary>
        InvalidLength,
    }
}
