using System;
using Melvitia.Types;
using Melvitia.Utils.ConvertUtils;

namespace Melvitia.Quantities
{
    /// <summary>
    /// Psychrometric quantities computed from a temperature in °C, a relative humidity in % and a pressure in Pa.
    /// The water vapour saturation pressure is the Magnus formula over water (WMO: 611.2 Pa, 17.62, 243.12 °C).
    /// </summary>
    public static class Calculations
    {
        #region Constants

        /// <summary>
        /// Ratio of the molar masses of water and dry air.
        /// </summary>
        private const double EPSILON = 0.622;

        /// <summary>
        /// Gas constant of water vapour, J/(kg K).
        /// </summary>
        private const double R_VAPOUR = 461.5;

        #endregion

        #region Public methods

        /// <summary>
        /// Absolute humidity, g/m³.
        /// </summary>
        public static FloatAndState CalcAbsHum(FloatAndState t, FloatAndState rh, double pressure)
        {
            // Result is e / (R_VAPOUR · T) in kg/m³, and the factor 1000 gives g/m³. For example,
            // e = 2338 Pa at 20 °C gives 1000 · 2338 / (461.5 · 293.15), which is about 17.3 g/m³.
            return Result(1000.0 * VapourPressure(t, rh) / (R_VAPOUR * (t.Value + 273.15)));
        }

        /// <summary>
        /// Specific humidity, g/kg.
        /// </summary>
        public static FloatAndState CalcSpecHum(FloatAndState t, FloatAndState rh, double pressure)
        {
            double e = VapourPressure(t, rh);
            // Here (1 − EPSILON) = 0.378. For example, e = 1000 Pa and pressure = 101325 Pa give
            // 622 / 100947 ≈ 0.00616, which is 6.16 g/kg.
            return Result(1000.0 * EPSILON * e / (pressure - (1 - EPSILON) * e));
        }

        /// <summary>
        /// Mixing ratio, g/kg.
        /// </summary>
        public static FloatAndState CalcMixRatio(FloatAndState t, FloatAndState rh, double pressure)
        {
            return Result(1000.0 * MixRatio(t, rh, pressure));
        }

        /// <summary>
        /// Specific enthalpy of moist air, kJ/kg of dry air.
        /// </summary>
        public static FloatAndState CalcSpecEnth(FloatAndState t, FloatAndState rh, double pressure)
        {
            // MixRatio is in kg/kg and is not scaled, so the result is in kJ per kg of dry air.
            // For example, t = 20 and w = 0.01 give 20.12 + 0.01 · 2538.2 ≈ 45.5.
            return Result(1.006 * t.Value + MixRatio(t, rh, pressure) * (2501.0 + 1.86 * t.Value));
        }

        /// <summary>
        /// Humidex, °C.
        /// </summary>
        public static FloatAndState CalcHumIndex(FloatAndState t, FloatAndState rh, double pressure)
        {
            // Dividing by 100 turns Pa into hPa. For example, t = 30 and e = 3000 Pa give 30 +
            // 0.5555 · (30 − 10) ≈ 41.1 °C.
            return Result(t.Value + 0.5555 * (VapourPressure(t, rh) / 100.0 - 10.0));
        }

        /// <summary>
        /// Dew point, °C.
        /// </summary>
        public static FloatAndState CalcDewPoint(FloatAndState t, FloatAndState rh, double pressure)
        {
            // This inverts the Magnus term of VapourPressure. An rh of 0 makes the log −∞, the
            // division then yields NaN, and Result reports it as invalid.
            double gamma = Math.Log(rh.Value / 100.0) + 17.62 * t.Value / (243.12 + t.Value);
            return Result(243.12 * gamma / (17.62 - gamma));
        }

        /// <summary>
        /// Heat index (the US National Weather Service regression), °C.
        /// </summary>
        public static FloatAndState CalcHeatIndex(FloatAndState t, FloatAndState rh, double pressure)
        {
            // The regression works in °F and the result is converted back to °C at the end.
            double f = t.Value * 9.0 / 5.0 + 32.0;
            double h = rh.Value;
            double hi = 0.5 * (f + 61.0 + (f - 68.0) * 1.2 + h * 0.094);
            // The full regression is used only when the mean of the simple estimate and the
            // temperature reaches 80 °F. Below that the simple estimate is kept.
            if ((hi + f) / 2.0 >= 80.0)
                hi = -42.379 + 2.04901523 * f + 10.14333127 * h - 0.22475541 * f * h - 0.00683783 * f * f
                    - 0.05481717 * h * h + 0.00122874 * f * f * h + 0.00085282 * f * h * h - 0.00000199 * f * f * h * h;
            return Result((hi - 32.0) * 5.0 / 9.0);
        }

        /// <summary>
        /// Wind chill (the Environment Canada and US National Weather Service formula), °C, of a wind speed in km/h.
        /// </summary>
        public static FloatAndState CalcWindChill(FloatAndState t, FloatAndState windSpeed)
        {
            // A negative wind speed gives NaN here, which Result turns into an invalid value.
            double v = Math.Pow(windSpeed.Value, 0.16);
            return Result(13.12 + 0.6215 * t.Value - 11.37 * v + 0.3965 * t.Value * v);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Partial pressure of water vapour, Pa.
        /// </summary>
        private static double VapourPressure(FloatAndState t, FloatAndState rh)
        {
            // At t = 0 and rh = 100 this is 611.2 Pa. A t of −243.12 divides by zero, and the
            // infinite or NaN result ends up invalid in Result.
            return rh.Value / 100.0 * 611.2 * Math.Exp(17.62 * t.Value / (243.12 + t.Value));
        }

        /// <summary>
        /// Mixing ratio, kg/kg.
        /// </summary>
        private static double MixRatio(FloatAndState t, FloatAndState rh, double pressure)
        {
            double e = VapourPressure(t, rh);
            return EPSILON * e / (pressure - e);
        }

        /// <summary>
        /// A computed value: good when it is a finite number, else not valid.
        /// </summary>
        private static FloatAndStateCommon Result(double value)
        {
            // NaN and infinity become a state rather than an exception, so every public method
            // returns a value.
            if (double.IsNaN(value) || double.IsInfinity(value))
                return new FloatAndStateCommon(FloatAndStateCommon.ERROR_INVALID_VALUE, FloatStateEnum.FloatInvalidValue);
            // The narrowing to float happens only after the finiteness check.
            return new FloatAndStateCommon((float)value);
        }

        #endregion
    }
}
