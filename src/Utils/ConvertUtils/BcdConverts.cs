namespace Melvitia.Utils.ConvertUtils
{
    /// <summary>
    /// Conversions of binary-coded decimal numbers.
    /// </summary>
    public static class BcdConverts
    {
        /// <summary>
        /// Reads a serial number stored in BCD (0x12345678 is 12345678). A nibble above 9 gives -1.
        /// </summary>
        public static int ToBCDInt(this uint value)
        {
            int result = 0;
            // Eight nibbles, most significant first, so the largest result, 99999999, fits an int.
            for (int shift = 28; shift >= 0; shift -= 4)
            {
                int digit = (int)((value >> shift) & 0x0F);
                // Valid results are never negative, so -1 cannot clash with a serial.
                if (digit > 9)
                    return -1;
                result = result * 10 + digit;
            }
            return result;
        }
    }
}
