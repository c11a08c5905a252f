using System;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.Types
{
    /// <summary>
    /// A measured value and its state, as the devices store it.
    /// </summary>
    public class FloatAndStateCommon : FloatAndState
    {
        #region Constants

        /// <summary>
        /// Error number of a value that is not valid; every other error number is a failed sensor.
        /// </summary>
        public const int ERROR_INVALID_VALUE = 21;

        #endregion

        #region Constructors

        /// <summary>
        /// Decodes 4 bytes at <paramref name="index"/>: an IEEE-754 single, little endian.
        /// A NaN pattern (exponent bits all set) is a value that is not good: its low 16 bits are the error number,
        /// <see cref="ERROR_INVALID_VALUE"/> meaning <see cref="FloatStateEnum.FloatInvalidValue"/> and any other
        /// <see cref="FloatStateEnum.SensorFailed"/>; <see cref="FloatAndState.Value"/> then holds that number.
        /// </summary>
        public FloatAndStateCommon(byte[] data, int index)
        {
            uint bits = BitConverter.ToUInt32(data, index);
            // Exponent bits all set covers infinities as well as NaNs, so an infinity is read as
            // an error too.
            if ((bits & 0x7F800000) != 0x7F800000)
            {
                Value = BitConverter.ToSingle(data, index);
                State = FloatStateEnum.FloatValue;
                return;
            }
            // Sign and upper mantissa bits are ignored; 0x7F800015 gives error 21, a
            // FloatInvalidValue.
            int error = (int)(bits & 0xFFFF);
            // Callers read the error number from Value, e.g. 3f for a sensor that failed with
            // error 3.
            Value = error;
            State = error == ERROR_INVALID_VALUE ? FloatStateEnum.FloatInvalidValue : FloatStateEnum.SensorFailed;
        }

        /// <summary>
        /// A good value.
        /// </summary>
        public FloatAndStateCommon(float value)
            : this(value, FloatStateEnum.FloatValue)
        {
        }

        /// <summary>
        /// A value with its state.
        /// </summary>
        public FloatAndStateCommon(float value, FloatStateEnum state)
        {
            Value = value;
            State = state;
        }

        #endregion
    }
}
