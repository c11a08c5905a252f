/*
 * Defines the codes an ErrorReport carries, grouped by the part of the program that reports them.
 */
namespace Melvitia.Errors
{
    /// <summary>
    /// Codes of the problems the codecs, configuration builders and record libraries report.
    /// </summary>
    public enum ErrorCodes
    {
        #region Configuration

        /// <summary>
        /// No member sets a value, so each takes the next integer from 0 in declaration order:
        /// ConfigAlarmStartIndexAfterEnd is 0. Adding, removing or moving a member renumbers every
        /// member after it, across regions too.
        /// </summary>
        ConfigAlarmStartIndexAfterEnd,
        ConfigAlarmStartIndexBeforeStart,
        ConfigChannelAlarmAndAverageSameTime,
        ConfigChannelCntMismatch,
        ConfigQuantByteLength,
        ConfigInvalidLength,

        #endregion

        #region Multilogger codec

        /// <summary>
        /// Regions do not restart the count, so CODEC_RECORD_NULLDATA follows the six configuration
        /// codes and is 6.
        /// </summary>
        CODEC_RECORD_NULLDATA,
        CODEC_CONFIG_NULLDATA,
        CODEC_CONFIG_BADLENGTH,
        CODEC_DEVINFO_NULLDATA,
        CODEC_DEVINFO_BADLENGTH,
        CODEC_TAIL_2_SHORT,
        CODEC_UNEXPECTED_DATA,
        CODEC_EMPTY_DATA,
        CODEC_NONBIN_CHANNEL,
        CODEC_UNEXPECTED_HEADER,
        CODEC_TOO_MANY_SIMTIMEVALUES,
        CODEC_TOOMANY_ANALOGVALUES,
        CODEC_VALUES_OUTSIDE_BOUDS,
        CODEC_MISSING_INTERVALVALUE,
        CODEC_UNEXPECTED_MUTERECORD,
        CODEC_DONTCARE2_UNEXPECTEDDATA,
        CODEC_DONTCARE5_UNEXPECTEDDATA,

        #endregion

        #region ULogger codec

        /// <summary>
        /// MissingDecodingData follows the seventeen multilogger codes, so it is 23.
        /// </summary>
        MissingDecodingData,
        MissingDecodingConfig,
        DecodingConfigIsNotULogger,
        MissingDevInfoParam,
        MissingDevInfoParamSize,
        RawDataLengthIsNotMultipleOfPage,
        PageIsMarkedAsValidButHasInvalidHeadType,
        PageIsNotMarkedAsValidAndWasIgnored,
        AnalogChannelConfigNotFound,
        UnexpectedAnalogFlagsInSimpleHead,
        RepetitiveSampleTimeIgnored,
        AnalogSamplesAreTooShortAndWereIgnored,
        BinaryRecordIsTooShortAndWasIgnored,
        AnalogRecordIsTooShortAndWasIgnored,
        MuteRecordIsTooShortAndWasIgnored,
        UnknownDataRecordWasIgnored,

        #endregion

        #region Other codecs

        /// <summary>
        /// REPORT_ERROR_NOT_YET_IMPLEMENTED follows the sixteen ULogger codes, so it is 39, and the
        /// enum ends at 41.
        /// </summary>
        REPORT_ERROR_NOT_YET_IMPLEMENTED,
        REPORT_ERROR_UNABLE_TO_GET_DEVICE_INFO,
        REPORT_ERROR_INVALID_DEVICE_INFO,

        #endregion
    }
}
