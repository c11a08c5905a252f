#region Using directives

using System;
using Melvitia.Configuration.Builder.ULogger;
using Melvitia.Configuration.Types;
using Melvitia.Configuration.Types.ULogger;
using Melvitia.Types;

#endregion

namespace Melvitia.Configuration.Builder.ULogger
{
    /// <summary>
    /// Configuration builder helper.
    /// </summary>
    public static class ConfigurationBuilderHelper
    {
        /// <summary>
        /// Decodes the uLogger configuration bytes.
        /// </summary>
        /// <param name="fw">Firmware version.</param>
        /// <param name="data">Bytes configuration to decode.</param>
        /// <returns>Decoded uLogger configuration.</returns>
        public static ConfigurationULogger DecodeConf(FirmwareMelvitiaType fw, byte[] data)
        {
            ConfigurationULogger retVal = new ConfigurationULogger();
            // The builder gets null and is marked as encoded by MelvitiaVision.
            ConfigurationBuilderULogger cb = new ConfigurationBuilderULogger(null, ConfigurationBuilderULogger.ConfId_WhoEncodedEnum.MelvitiaVision);
            ConfigurationBuilderError error;
            // Decoding starts at offset 0 and fills retVal in place; failure throws with the
            // builder's error instead of returning a partial configuration.
            if (!cb.Decode(data, 0, retVal, fw, out error))
                throw new Exception(string.Format("Decode configuration failed: {0}", error));

            return retVal;
        }
    }
}
