#region Using directives

using System;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Melvitia.Configuration.Builder.WebSensor2
{
    /// <summary>
    /// WebSensor-2 firmware version.
    /// </summary>
    public class WebSensor2FwVer
    {
        #region Public constants and declarations

        /// <summary>
        /// Firmware version bytes length.
        /// </summary>
        public const int FW_VER_LEN = 6;

        #endregion

        #region Private declarations

        /// <summary>
        /// Firmware version bytes.
        /// </summary>
        private byte[] bytes;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates a new instance of <see cref="WebSensor2FwVer"/>.
        /// </summary>
        public WebSensor2FwVer(byte[] fwVer, bool formatSwApiFirst = false)
        {
            if (fwVer == null)
                throw new ArgumentNullException("fwVer");
            // Exactly six bytes are required; the property getters read positions 0 to 5 without
            // further checks.
            if (fwVer.Length != FW_VER_LEN)
                throw new ArgumentException(string.Format("FW version must be {0} bytes long.", FW_VER_LEN), "fwVer");
            // Copied so later changes to the caller's array cannot alter this version.
            bytes = (byte[])fwVer.Clone();
        }

        /// <summary>
        /// Creates a new instance of <see cref="WebSensor2FwVer"/>.
        /// </summary>
        public WebSensor2FwVer(byte fwhA, byte fwhB, byte fwhC, byte fwl, byte hwid, byte swapi)
            : this(new byte[] { fwhA, fwhB, fwhC, fwl, hwid, swapi })
        { }

        #endregion

        #region Static methods

        /// <summary>
        /// Tries to convert the FW version string (separated by '-' or '.') into the <see cref="WebSensor2FwVer"/>.
        /// </summary>
        /// <param name="fwVer">FW version string.</param>
        /// <param name="result">Returned <see cref="WebSensor2FwVer"/>.</param>
        public static bool TryParse(string fwVer, out WebSensor2FwVer result)
        {
            result = null;
            if (string.IsNullOrWhiteSpace(fwVer))
                return false;
            // Both separators may be mixed and empty pieces are dropped, so "1.2.3-4.5.6" and
            // "1..2.3.4.5.6" both give six fields.
            string[] vers = fwVer.Split(new char[] { '-', '.' }, StringSplitOptions.RemoveEmptyEntries);
            if (vers.Length != FW_VER_LEN)
                return false;
            byte[] fwVerBytes = new byte[FW_VER_LEN];
            for (int i = 0; i < FW_VER_LEN; i++)
            {
                // Each field must fit a byte (0 to 255); any out-of-range or non-numeric field
                // fails the whole parse with result left null.
                if (!byte.TryParse(vers[i], out fwVerBytes[i]))
                    return false;
            }
            // Fields keep their string order: fwhA, fwhB, fwhC, fwl, hwid, swapi.
            result = new WebSensor2FwVer(fwVerBytes, false);
            return true;
        }

        #endregion

        #region Public properties

        public byte[] Bytes
        {
            // Returns a copy, so callers cannot change the stored bytes.
            get { return (byte[])bytes.Clone(); }
        }

        /// <summary>
        /// FW version HIGH A.
        /// </summary>
        public byte fwhA
        {
            get { return bytes[0]; }
        }

        /// <summary>
        /// FW version HIGH B.
        /// </summary>
        public byte fwhB
        {
            get { return bytes[1]; }
        }

        /// <summary>
        /// FW version HIGH C.
        /// </summary>
        public byte fwhC
        {
            get { return bytes[2]; }
        }

        /// <summary>
        /// FW version LOW.
        /// </summary>
        public byte fwl
        {
            get { return bytes[3]; }
        }

        /// <summary>
        /// FW version HWID.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "hwid")]
        public byte hwid
        {
            get { return bytes[4]; }
        }

        /// <summary>
        /// FW version SWAPI.
        /// </summary>
        public byte swapi
        {
            get { return bytes[5]; }
        }

        #endregion
    }
}
