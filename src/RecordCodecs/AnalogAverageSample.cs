/*
 * Analog sample that carries minimum and maximum values next to the inherited Value, each as a
 * FloatAndStateCommon.
 */
using Melvitia.Types;

namespace Melvitia.RecordCodecs
{
    public class AnalogAverageSample : AnalogSample
    {
        public FloatAndStateCommon ValueMin { get; set; }
        public FloatAndStateCommon ValueMax { get; set; }

        public AnalogAverageSample(bool hasAlarms, bool hasFluctuation) : base(hasAlarms, hasFluctuation)
        {
        }

    }
}
