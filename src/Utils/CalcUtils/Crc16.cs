namespace Melvitia.Utils.CalcUtils
{
    /// <summary>
    /// CRC-16/CCITT-FALSE: polynomial 0x1021, initial value 0xFFFF, no reflection, no final XOR.
    /// </summary>
    public static class Crc16
    {
        /// <summary>
        /// CRC of <paramref name="length"/> bytes of <paramref name="data"/> from <paramref name="offset"/>.
        /// </summary>
        public static ushort CalcCRC16(byte[] data, int offset, int length)
        {
            ushort crc = 0xFFFF;
            // A zero length returns the initial value 0xFFFF.
            for (int i = offset; i < offset + length; i++)
            {
                // Each byte enters the high half and is shifted out most significant bit first, as
                // no reflection requires.
                crc ^= (ushort)(data[i] << 8);
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
            }
            return crc;
        }
    }
}
