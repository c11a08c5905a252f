/*
 * Parses a 24-byte block into three FloatAndStateCommon values and three times, read at offsets 0,
 * 4, 8 and 12, 16, 20 from the given index.
 */
using Melvitia.Types;
using Melvitia.RecordCodecs.Constants;
using Melvitia.Utils;
using Melvitia.Utils.ConvertUtils;
using System;

namespace Melvitia.RecordCodecs
{
    public class DisplayValue
    {
        public FloatAndStateCommon Value { get; set; }
        public FloatAndStateCommon ValueMin { get; set; }
        public FloatAndStateCommon ValueMax { get; set; }

        public DateTime ClrTime { get; set; }
        public DateTime MinTime { get; set; }
        public DateTime MaxTime { get; set; }

        public DisplayValue(byte[] input, int index)
        {
            // The index is checked before the array, and the whole block must fit: with a 30-byte
            // input, index 6 leaves exactly 24 bytes and is accepted, while index 7 leaves 23 and
            // throws ArgumentException.
            if (index < 0)
                throw new ArgumentException(StrConst.FixExceptionInputIsNotPositive);

            if (input == null)
                throw new ArgumentException(StrConst.FixExceptionInputIsNull);

            if ((input.Length - index) < 24)
                throw new ArgumentException(StrConst.FixExceptionInputInvalidLength);

            Value = new FloatAndStateCommon(input, index);
            ValueMin = new FloatAndStateCommon(input, index + 4);
            ValueMax = new FloatAndStateCommon(input, index + 8);

            ClrTime = DateTimeConverts.BytesToDateTime(input, index + 12);
            MinTime = DateTimeConverts.BytesToDateTime(input, index + 16);
            MaxTime = DateTimeConverts.BytesToDateTime(input, index + 20);
        }
    }
}
