using Melvitia.Utils.ConvertUtils;

namespace Melvitia.Types
{
    /// <summary>
    /// A measured value and its state. A value whose state is not good holds the error number.
    /// </summary>
    public class FloatAndState
    {
        #region Public properties

        /// <summary>
        /// The value; the error number when <see cref="State"/> is not <see cref="FloatStateEnum.FloatValue"/>.
        /// </summary>
        public float Value { get; set; }

        /// <summary>
        /// State of the value.
        /// </summary>
        public FloatStateEnum State { get; set; }

        #endregion
    }
}
