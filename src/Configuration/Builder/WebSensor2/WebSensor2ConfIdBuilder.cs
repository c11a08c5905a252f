using System;
using System.Security.Cryptography;

namespace Melvitia.Configuration.Builder.WebSensor2
{
    /// <summary>
    /// Creates the identifier stored with each configuration a program writes to a WebSensor-2.
    /// </summary>
    public static class WebSensor2ConfIdBuilder
    {
        #region Nested types

        /// <summary>
        /// Program that encoded a configuration.
        /// </summary>
        public enum WhoEncoded
        {
            MelvitiaVision,
        }

        #endregion

        #region Public methods

        /// <summary>
        /// A new configuration identifier of 16 characters: the encoder's prefix ("MV", the only encoder), the UTC time
        /// (yyMMddHHmmss) and two random hexadecimal digits.
        /// </summary>
        public static string CreateConfId(WhoEncoded who)
        {
            // The identifier is 16 characters: "MV", twelve digits of UTC time to the second, then
            // two uppercase hex digits of a random value from 0 to 255. X2 pads to two digits, so
            // the length never varies. Two identifiers made in the same second differ only in that
            // random byte, so they match with a chance of 1 in 256.
            return string.Format("{0}{1:yyMMddHHmmss}{2:X2}", "MV", DateTime.UtcNow, RandomNumberGenerator.GetInt32(256));
        }

        #endregion
    }
}
