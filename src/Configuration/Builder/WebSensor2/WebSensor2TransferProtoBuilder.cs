#region Using directives

using System;
using Melvitia.CommunicationLibraryCommon.Protocols.BeltevoProtocols.WebSensor2Protocol;

#endregion

namespace Melvitia.Configuration.Builder.WebSensor2
{
    /// <summary>
    /// WebSensor-2 conf upload proto.
    /// </summary>
    public static class WebSensor2TransferProtoBuilder
    {
        #region Constants and declarations

        /// <summary>
        /// Length of the protocol version.
        /// </summary>
        private const int VER_BYTES_LEN = 1;

        /// <summary>
        /// Length of the channel types array.
        /// </summary>
        private const int CH_TYPES_BYTES_LEN = 16;

        #endregion

        #region Public methods, operators, indexer

        /// <summary>
        /// Creates the new data package.
        /// </summary>
        /// <param name="confBytes">Configuration as bytes array.</param>
        /// <param name="chTypesBytes">Channel types as array.</param>
        /// <returns>Data package as bytes array.</returns>
        public static byte[] CreateData(byte[] confBytes, byte[] chTypesBytes)
        {
            // Both inputs are checked before anything is allocated, so a wrong length throws here
            // instead of Array.Copy copying part of an array or running past its end.
            ValidateConfBytes(confBytes);
            ValidateChTypesBytes(chTypesBytes);
            // Package layout: 1 version byte, then REMOTE_CONF_DATA_LEN configuration bytes, then
            // 16 channel type bytes. ParseData expects exactly this total.
            byte[] retVal = new byte[VER_BYTES_LEN + WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN + CH_TYPES_BYTES_LEN];
            // Version 1 is the only one ParseData accepts, so changing it here breaks round trips.
            retVal[0] = 0x01;
            Array.Copy(confBytes, 0, retVal, VER_BYTES_LEN, WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN);
            Array.Copy(chTypesBytes, 0, retVal, VER_BYTES_LEN + WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN, CH_TYPES_BYTES_LEN);
            return retVal;
        }

        /// <summary>
        /// Parses the data package.
        /// </summary>
        /// <param name="data">Data package to be parsed.</param>
        /// <param name="confBytes">Returned configuration as bytes array.</param>
        /// <param name="chTypesBytes">Returned channel types as array.</param>
        public static void ParseData(byte[] data, out byte[] confBytes, out byte[] chTypesBytes)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            // The length must match exactly, so trailing bytes are rejected as well as short data.
            int dataLen = VER_BYTES_LEN + WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN + CH_TYPES_BYTES_LEN;
            if (data.Length != dataLen)
                throw new ArgumentException(string.Format("data must have exactly {0} bytes.", dataLen), "data");

            // The length is checked first, which guarantees data[0] exists.
            byte ver = data[0];
            if (ver != 0x01)
                throw new NotSupportedException(string.Format("Unsupported transfer proto version: {0}.", ver));

            // The parts are copied out, so the returned arrays share no storage with data.
            confBytes = new byte[WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN];
            Array.Copy(data, VER_BYTES_LEN, confBytes, 0, WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN);

            chTypesBytes = new byte[CH_TYPES_BYTES_LEN];
            Array.Copy(data, VER_BYTES_LEN + WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN, chTypesBytes, 0, CH_TYPES_BYTES_LEN);

            ValidateConfBytes(confBytes);
            ValidateChTypesBytes(chTypesBytes);
        }

        /// <summary>
        /// Converts the channel types array into the array of bytes.
        /// </summary>
        /// <param name="chTypes">Channel types as array.</param>
        /// <returns>Channel types as array of bytes.</returns>
        public static byte[] ConvertChTypesToByteArray(byte[][] chTypes)
        {
            ValidateChTypes(chTypes);
            byte[] retVal = new byte[CH_TYPES_BYTES_LEN];
            int idx = 0;
            // Channel i takes bytes 2i and 2i+1. CHANNELS_CNT channels must fit the 16 bytes, so
            // at most 8.
            for (int i = 0; i < WebSensor2ConfBuilder.CHANNELS_CNT; i++)
            {
                retVal[idx++] = chTypes[i][0];
                retVal[idx++] = chTypes[i][1];
            }
            ValidateChTypesBytes(retVal);
            return retVal;
        }

        /// <summary>
        /// Converts the array of bytes into the jagged channel types array.
        /// </summary>
        /// <param name="chTypesBytes">Channel types as array of bytes.</param>
        /// <returns>Channel types as array.</returns>
        public static byte[][] ParseChTypesBytes(byte[] chTypesBytes)
        {
            ValidateChTypesBytes(chTypesBytes);
            byte[][] retVal = new byte[WebSensor2ConfBuilder.CHANNELS_CNT][];
            int idx = 0;
            for (int i = 0; i < WebSensor2ConfBuilder.CHANNELS_CNT; i++)
            {
                // Each channel gets its own two-byte array, so editing one entry changes no other.
                byte[] chType = new byte[2];
                chType[0] = chTypesBytes[idx++];
                chType[1] = chTypesBytes[idx++];
                retVal[i] = chType;
            }
            ValidateChTypes(retVal);
            return retVal;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Validates the array of configuration bytes.
        /// </summary>
        /// <param name="confBytes">Configuration bytes array.</param>
        private static void ValidateConfBytes(byte[] confBytes)
        {
            if (confBytes == null)
                throw new ArgumentNullException("confBytes");
            if (confBytes.Length != WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN)
                throw new ArgumentException(string.Format("confBytes must have exactly {0} bytes.", WebS2ConfMemHelper.REMOTE_CONF_DATA_LEN), "confBytes");
        }

        /// <summary>
        /// Validates the array of channel types bytes.
        /// </summary>
        /// <param name="chTypesBytes">Channel types bytes array.</param>
        private static void ValidateChTypesBytes(byte[] chTypesBytes)
        {
            if (chTypesBytes == null)
                throw new ArgumentNullException("chTypesBytes");
            if (chTypesBytes.Length != CH_TYPES_BYTES_LEN)
                throw new ArgumentException(string.Format("chTypesBytes must have exactly {0} bytes.", CH_TYPES_BYTES_LEN), "chTypesBytes");
        }

        /// <summary>
        /// Validates the jagged array of channel types.
        /// </summary>
        /// <param name="chTypes">Channel types array.</param>
        private static void ValidateChTypes(byte[][] chTypes)
        {
            if (chTypes == null)
                throw new ArgumentNullException("chTypes");
            if (chTypes.Length != WebSensor2ConfBuilder.CHANNELS_CNT)
                throw new ArgumentException("chTypes must have exactly 8 elements.", "chTypes");

            for (int i = 0; i < WebSensor2ConfBuilder.CHANNELS_CNT; i++)
            {
                if (chTypes[i] == null)
                    throw new ArgumentException(string.Format("chTypes[{0}] is null.", i), "chTypes");
                if (chTypes[i].Length != 2)
                    throw new ArgumentException(string.Format("chTypes[{0}] must have exactly 2 elements.", i), "chTypes");
            }
        }

        #endregion
    }
}
