namespace Melvitia.RecordCodecs.Constants
{
    /// <summary>
    /// String constants.
    /// </summary>
    public static class StrConst
    {
        #region Strings in fixed locale

        /// <summary>
        /// Empty string.
        ///
        /// Used in codec.CreateXXX.
        /// </summary>
        public const string FixEmpty = "";

        /// <summary>
        /// Error message for incosistency in configuration
        ///
        /// Used in Codec.CreateBinaryChannel
        /// </summary>
        public const string FixExceptionConfigIntegrity = "Codec.CreateBinaryChannel: Corrupted integrity of configuration";

        /// <summary>
        /// Error message for exception 
        /// <see cref="System.ArgumentNullException"/>
        /// where input argument is null
        /// </summary>
        public const string FixExceptionInputIsNull = "Argument 'input' must not be null.";

        /// <summary>
        /// Error message for exception 
        /// <see cref="System.ArgumentException"/>
        /// where input argument has an invalid length.
        /// </summary>
        public const string FixExceptionInputInvalidLength = "Argument 'input' has an invalid length.";

        /// <summary>
        /// Error message for exception 
        /// <see cref="System.ArgumentOutOfRangeException"/>
        /// where input external argument is negative.
        /// </summary>
        public const string FixExceptionInputIsNotPositive = "index 'input' must be positive.";

        /// <summary>
        /// Error message in <see cref="System.InvalidCastException"/>
        /// when analog channel expected.
        /// 
        /// Used in codec.CreateAnalogChannel 
        /// </summary>
        public const string FixExceptionAnalogChannelExpected = "Codec.CreateAnalogChannel: Channel must be analog (or unknown).";

        /// <summary>
        /// Error message in <see cref="System.InvalidCastException"/>
        /// when binary channel expected.
        /// 
        /// Used in codec.CreateBinaryChannel
        /// </summary>
        public const string FixExceptionBinaryChannelExpected = "Codec.CreateBinaryChannel: Channel must be binary.";

        /// <summary>
        /// Format pro FW ve tvaru {0}-{1}-{2}.zz
        /// </summary>
        public const string FmtFWBinding = "{0}-{1}-{2}.{3:D2}";

        /// <summary>
        /// Format pro FW ve tvaru {0}-{1}-{2}.zz (v hexa soustave)
        /// </summary>
        public const string FmtFWHexBinding = "{0:X}-{1:X}-{2:X}.{3:X}";

        /// <summary>
        /// Format pro zapis FW do stringu ve tvaru 1.1.15
        /// </summary>
        public const string FmtFWHexToString = "{0:X}.{1:X}.{2:X2}";

        /// <summary>
        /// Format pro zapis FW do stringu ve tvaru x.y.z
        /// </summary>
        public const string FmtFWToString = "{0}.{1}.{2}";

        #endregion Strings in fixed locale
    }

}
