namespace Melvitia.Utils.ConvertUtils
{
    /// <summary>
    /// State of a measured value.
    /// </summary>
    public enum FloatStateEnum
    {
        /// <summary>
        /// A good value.
        /// </summary>
        FloatValue,

        /// <summary>
        /// The sensor failed: there is no value.
        /// </summary>
        SensorFailed,

        /// <summary>
        /// The value is not valid.
        /// </summary>
        FloatInvalidValue,
    }
}
