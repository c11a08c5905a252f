#region Using directives

using System.Collections.Generic;

#endregion

namespace Melvitia.Configuration.Builder.WebSensor2
{
    /// <summary>
    /// Holder for device-related definitions, e.g. names, descriptions etc. of supported devices.
    /// </summary>
    public class WebSensor2DevDefs
    {
        #region Constants and declarations

        /// <summary>
        /// Offset for digital sensor channel types (DIGIx).
        /// </summary>
        private const int DIGI_OFFSET = 0x40;

        /// <summary>
        /// Probe for digital sensor 1 (DIGI1).
        /// </summary>
        private const int DIGI1_PROBE = 0x10;

        /// <summary>
        /// Probe for digital sensor 2 (DIGI2).
        /// </summary>
        private const int DIGI2_PROBE = 0x20;

        /// <summary>
        /// Offset for internal Dallas sensor channel types (DALLASx).
        /// </summary>
        private const int DALLAS_OFFSET = 0x80;

        /// <summary>
        /// Probe for Dallas sensor 1.
        /// </summary>
        private const int DALLAS1_PROBE = 0x10;

        /// <summary>
        /// Probe for Dallas sensor 2.
        /// </summary>
        private const int DALLAS2_PROBE = 0x20;

        /// <summary>
        /// Probe for Dallas sensor 3.
        /// </summary>
        private const int DALLAS3_PROBE = 0x30;

        /// <summary>
        /// Probe for Dallas sensor 4.
        /// </summary>
        private const int DALLAS4_PROBE = 0x40;

        /// <summary>
        /// Channel 1 ID.
        /// </summary>
        private const int CH1_ID = 0;

        /// <summary>
        /// Channel 2 ID.
        /// </summary>
        private const int CH2_ID = 1;

        /// <summary>
        /// Channel 3 ID.
        /// </summary>
        private const int CH3_ID = 2;

        /// <summary>
        /// STAT unknown code.
        /// </summary>
        private const int CODE_STAT_UNKNOWN = 0x00;

        /// <summary>
        /// STAT none code.
        /// </summary>
        private const int CODE_STAT_NONE = 0x01;

        /// <summary>
        /// STAT internal Dallas temperature sensor code.
        /// </summary>
        private const int CODE_STAT_TEMP_DALLAS_INT = 0x02;

        /// <summary>
        /// STAT HYT temperature sensor code.
        /// </summary>
        private const int CODE_STAT_TEMP_HYT = 0x03;

        /// <summary>
        /// STAT PT1000_1 temperature sensor code.
        /// </summary>
        private const int CODE_STAT_TEMP_PT1000_1 = 0x04;

        /// <summary>
        /// STAT PT1000_2 temperature sensor code.
        /// </summary>
        private const int CODE_STAT_TEMP_PT1000_2 = 0x05;

        /// <summary>
        /// STAT HYT relative humidity sensor code.
        /// </summary>
        private const int CODE_STAT_RH_HYT = 0x06;

        /// <summary>
        /// STAT HYT calculated value sensor code.
        /// </summary>
        private const int CODE_STAT_CV_HYT = 0x07;

        /// <summary>
        /// STAT pressure sensor code.
        /// </summary>
        private const int CODE_STAT_PRESS = 0x08;

        /// <summary>
        /// STAT CO2 level sensor code.
        /// </summary>
        private const int CODE_STAT_CO2 = 0x09;

        /// <summary>
        /// STAT BIN1 sensor code.
        /// </summary>
        private const int CODE_STAT_BIN_1 = 0x0A;

        /// <summary>
        /// STAT BIN2 sensor code.
        /// </summary>
        private const int CODE_STAT_BIN_2 = 0x0B;

        /// <summary>
        /// STAT BIN3 sensor code.
        /// </summary>
        private const int CODE_STAT_BIN_3 = 0x0C;

        /// <summary>
        /// STAT calculated value code.
        /// </summary>
        private const int CODE_STAT_CALC = 0x0D;

        /// <summary>
        /// STAT DIGI1 channel 1 code.
        /// </summary>
        private const int CODE_STAT_DIGI1_1 = DIGI_OFFSET | CH1_ID | DIGI1_PROBE;

        /// <summary>
        /// STAT DIGI1 channel 2 code.
        /// </summary>
        private const int CODE_STAT_DIGI1_2 = DIGI_OFFSET | CH2_ID | DIGI1_PROBE;

        /// <summary>
        /// STAT DIGI1 channel 3 code.
        /// </summary>
        private const int CODE_STAT_DIGI1_3 = DIGI_OFFSET | CH3_ID | DIGI1_PROBE;

        /// <summary>
        /// STAT DIGI2 channel 1 code.
        /// </summary>
        private const int CODE_STAT_DIGI2_1 = DIGI_OFFSET | CH1_ID | DIGI2_PROBE;

        /// <summary>
        /// STAT DIGI2 channel 2 code.
        /// </summary>
        private const int CODE_STAT_DIGI2_2 = DIGI_OFFSET | CH2_ID | DIGI2_PROBE;

        /// <summary>
        /// STAT DIGI2 channel 3 code.
        /// </summary>
        private const int CODE_STAT_DIGI2_3 = DIGI_OFFSET | CH3_ID | DIGI2_PROBE;

        /// <summary>
        /// STAT Dallas1 channel 1 code.
        /// </summary>
        private const int CODE_STAT_DALLAS1_1 = DALLAS_OFFSET | CH1_ID | DALLAS1_PROBE;

        /// <summary>
        /// STAT Dallas1 channel 2 code.
        /// </summary>
        private const int CODE_STAT_DALLAS1_2 = DALLAS_OFFSET | CH2_ID | DALLAS1_PROBE;

        /// <summary>
        /// STAT Dallas2 channel 1 code.
        /// </summary>
        private const int CODE_STAT_DALLAS2_1 = DALLAS_OFFSET | CH1_ID | DALLAS2_PROBE;

        /// <summary>
        /// STAT Dallas2 channel 2 code.
        /// </summary>
        private const int CODE_STAT_DALLAS2_2 = DALLAS_OFFSET | CH2_ID | DALLAS2_PROBE;

        /// <summary>
        /// STAT Dallas3 channel 1 code.
        /// </summary>
        private const int CODE_STAT_DALLAS3_1 = DALLAS_OFFSET | CH1_ID | DALLAS3_PROBE;

        /// <summary>
        /// STAT Dallas3 channel 2 code.
        /// </summary>
        private const int CODE_STAT_DALLAS3_2 = DALLAS_OFFSET | CH2_ID | DALLAS3_PROBE;

        /// <summary>
        /// STAT Dallas4 channel 1 code.
        /// </summary>
        private const int CODE_STAT_DALLAS4_1 = DALLAS_OFFSET | CH1_ID | DALLAS4_PROBE;

        /// <summary>
        /// STAT Dallas4 channel 2 code.
        /// </summary>
        private const int CODE_STAT_DALLAS4_2 = DALLAS_OFFSET | CH2_ID | DALLAS4_PROBE;

        /// <summary>
        /// Returns most known language code.
        /// </summary>
        private const string KEY_LN_EN = "EN";

        /// <summary>
        /// Returns 'CZ' language code.
        /// </summary>
        private const string KEY_LN_CZ = "CZ";

        /// <summary>
        /// Returns 'NL' language code.
        /// </summary>
        private const string KEY_LN_NL = "NL";

        /// <summary>
        /// Returns 'PL' language code.
        /// </summary>
        private const string KEY_LN_PL = "PL";

        /// <summary>
        /// Returns 'ES' language code.
        /// </summary>
        private const string KEY_LN_ES = "ES";

        /// <summary>
        /// Returns 'FR' language code.
        /// </summary>
        private const string KEY_LN_FR = "FR";

        /// <summary>
        /// Returns 'DE' language code.
        /// </summary>
        private const string KEY_LN_DE = "DE";

        /// <summary>
        /// Returns 'IT' language code.
        /// </summary>
        private const string KEY_LN_IT = "IT";

        /// <summary>
        /// Unknown key description.
        /// </summary>
        private const string KEY_TEXT_NONE = "NONE";

        /// <summary>
        /// Unknown key description.
        /// </summary>
        private const string KEY_TEXT_UNUSED = "UNUSED";

        /// <summary>
        /// Temperature key description.
        /// </summary>
        private const string KEY_TEXT_TEMP = "TEMP";

        /// <summary>
        /// Relative humidity key description.
        /// </summary>
        private const string KEY_TEXT_RH = "RH";

        /// <summary>
        /// Pressure key description.
        /// </summary>
        private const string KEY_TEXT_PRESS = "PRESS";

        /// <summary>
        /// Carbon dioxide level key description.
        /// </summary>
        private const string KEY_TEXT_CO2 = "CO2";

        /// <summary>
        /// Dew point key description.
        /// </summary>
        private const string KEY_TEXT_CV_DEW_POINT = "CV_DEW_POINT";

        /// <summary>
        /// Absolute humidity key description.
        /// </summary>
        private const string KEY_TEXT_CV_ABS_HUMIDITY = "CV_ABS_HUMIDITY";

        /// <summary>
        /// Specific humidity key description.
        /// </summary>
        private const string KEY_TEXT_CV_SPEC_HUMIDITY = "CV_SPEC_HUMIDITY";

        /// <summary>
        /// Mixing ratio key description.
        /// </summary>
        private const string KEY_TEXT_CV_MIXING_RATIO = "CV_MIXING_RATIO";

        /// <summary>
        /// Specific enthalpy key description.
        /// </summary>
        private const string KEY_TEXT_CV_SPEC_ENTHALPY = "CV_SPEC_ENTHALPY";

        /// <summary>
        /// Humidex key description.
        /// </summary>
        private const string KEY_TEXT_CV_HUMIDEX = "CV_HUMIDEX";

        /// <summary>
        /// Heat index key description.
        /// </summary>
        private const string KEY_TEXT_CV_HEAT_INDEX = "CV_HEAT_INDEX";

        /// <summary>
        /// Binary input key description.
        /// </summary>
        private const string KEY_TEXT_BIN = "BIN";

        /// <summary>
        /// Calculated key description.
        /// </summary>
        private const string KEY_TEXT_CALC = "CALC";

        /// <summary>
        /// Open key description.
        /// </summary>
        private const string KEY_TEXT_OPEN = "BIN_OPEN";

        /// <summary>
        /// Closed key description.
        /// </summary>
        private const string KEY_TEXT_CLOSED = "BIN_CLOSED";

        /// <summary>
        /// Low key description.
        /// </summary>
        private const string KEY_TEXT_LOW = "BIN_LOW";

        /// <summary>
        /// High key description.
        /// </summary>
        private const string KEY_TEXT_HIGH = "BIN_HIGH";

        /// <summary>
        /// Dry key description.
        /// </summary>
        private const string KEY_TEXT_DRY = "BIN_DRY";

        /// <summary>
        /// Flooded key description.
        /// </summary>
        private const string KEY_TEXT_FLOODED = "BIN_FLOODED";

        /// <summary>
        /// STAT type key.
        /// </summary>
        private const string TYPE_STAT = "TYPE_STAT";

        /// <summary>
        /// CV type key.
        /// </summary>
        private const string TYPE_CV = "TYPE_CV";

        /// <summary>
        /// DIGI type key.
        /// </summary>
        private const string TYPE_DIGI = "TYPE_DIGI";

        /// <summary>
        /// Dallas type key.
        /// </summary>
        private const string TYPE_DALLAS = "TYPE_DALLAS";

        /// <summary>
        /// CV dew point code.
        /// </summary>
        private const int CODE_CV_DEW_POINT = 0x08;

        /// <summary>
        /// CV absolute humidity code.
        /// </summary>
        private const int CODE_CV_ABSOLUTE_HUMIDITY = 0x09;

        /// <summary>
        /// CV specific humidity code.
        /// </summary>
        private const int CODE_CV_SPECIFIC_HUMIDITY = 0x0A;

        /// <summary>
        /// CV mixing ratio code.
        /// </summary>
        private const int CODE_CV_MIXING_RATIO = 0x0B;

        /// <summary>
        /// CV specific enthalpy code.
        /// </summary>
        private const int CODE_CV_SPECIFIC_ENTHALPY = 0x0C;

        /// <summary>
        /// CV humidex code.
        /// </summary>
        private const int CODE_CV_HUMIDEX = 0x0D;

        /// <summary>
        /// CV heat index code.
        /// </summary>
        private const int CODE_CV_HEAT_INDEX = 0x0E;

        /// <summary>
        /// DIGI unknown code.
        /// </summary>
        private const int CODE_DIGI_UNKNOWN = 0x00;

        /// <summary>
        /// DIGI unused code.
        /// </summary>
        private const int CODE_DIGI_UNUSED = 0x01;

        /// <summary>
        /// DIGI temperature code.
        /// </summary>
        private const int CODE_DIGI_TEMP = 0x02;

        /// <summary>
        /// DIGI RH code.
        /// </summary>
        private const int CODE_DIGI_RH = 0x03;

        /// <summary>
        /// DIGI calculated value code.
        /// </summary>
        private const int CODE_DIGI_CV = 0x04;

        /// <summary>
        /// DIGI CO2 code.
        /// </summary>
        private const int CODE_DIGI_CO2 = 0x05;

        /// <summary>
        /// DIGI pressure code.
        /// </summary>
        private const int CODE_DIGI_PRESS = 0x06;

        /// <summary>
        /// Dallas unknown code.
        /// </summary>
        private const int CODE_DALLAS_UNKNOWN = 0x00;

        /// <summary>
        /// Dallas unused code.
        /// </summary>
        private const int CODE_DALLAS_UNUSED = 0x01;

        /// <summary>
        /// Dallas temperature code.
        /// </summary>
        private const int CODE_DALLAS_TEMP = 0x02;

        /// <summary>
        /// Dallas RH code.
        /// </summary>
        private const int CODE_DALLAS_RH = 0x03;

        /// <summary>
        /// BIN0 code.
        /// </summary>
        private const int BIN_STATE_0 = 0x00;

        /// <summary>
        /// BIN1 code.
        /// </summary>
        private const int BIN_STATE_1 = 0x01;

        /// <summary>
        /// Texts dictionary.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> Texts = new Dictionary<string, Dictionary<string, string>>
        {
            {
                KEY_TEXT_NONE, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "none" }, { KEY_LN_CZ, "žádný" }, { KEY_LN_NL, "geen" }, { KEY_LN_PL, "brak" }, { KEY_LN_ES, "ninguno" }, { KEY_LN_FR, "aucun" }, { KEY_LN_DE, "keine" }, { KEY_LN_IT, "nessuno" }
                }
            },
            {
                KEY_TEXT_UNUSED, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "n/a" }, { KEY_LN_CZ, "n/a" }, { KEY_LN_NL, "nvt" }, { KEY_LN_PL, "n/d" }, { KEY_LN_ES, "n/a" }, { KEY_LN_FR, "n/a" }, { KEY_LN_DE, "k.A." }, { KEY_LN_IT, "n/a" }
                }
            },
            {
                KEY_TEXT_TEMP, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Temperature" }, { KEY_LN_CZ, "Teplota" }, { KEY_LN_NL, "Temperatuur" }, { KEY_LN_PL, "Temperatura" }, { KEY_LN_ES, "Temperatura" }, { KEY_LN_FR, "Température" }, { KEY_LN_DE, "Temperatur" }, { KEY_LN_IT, "Temperatura" }
                }
            },
            {
                KEY_TEXT_RH, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Relative humidity" }, { KEY_LN_CZ, "Relativní vlhkost" }, { KEY_LN_NL, "Rel. vochtigheid" }, { KEY_LN_PL, "Wilgotność względna" }, { KEY_LN_ES, "Humedad relativa" }, { KEY_LN_FR, "Humidité relative" }, { KEY_LN_DE, "Relative Luftfeuchtigkeit" }, { KEY_LN_IT, "Umidità relativa" }
                }
            },
            {
                KEY_TEXT_CO2, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "CO₂ level" }, { KEY_LN_CZ, "Koncentrace CO₂" }, { KEY_LN_NL, "CO₂ niveau" }, { KEY_LN_PL, "Stężenie CO₂" }, { KEY_LN_ES, "Concentración de CO₂" }, { KEY_LN_FR, "Niveau de CO₂" }, { KEY_LN_DE, "CO₂-Gehalt" }, { KEY_LN_IT, "Livello di CO₂" }
                }
            },
            {
                KEY_TEXT_PRESS, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Barometric pressure" }, { KEY_LN_CZ, "Barometrický tlak" }, { KEY_LN_NL, "Atm. druk" }, { KEY_LN_PL, "Ciśnienie barometryczne" }, { KEY_LN_ES, "Presión barométrica" }, { KEY_LN_FR, "Pression barométrique" }, { KEY_LN_DE, "Barometrischer Druck" }, { KEY_LN_IT, "Pressione barometrica" }
                }
            },
            {
                KEY_TEXT_CV_DEW_POINT, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Dew point" }, { KEY_LN_CZ, "Rosný bod" }, { KEY_LN_NL, "Dauwpunt" }, { KEY_LN_PL, "Punkt rosy" }, { KEY_LN_ES, "Punto de condensación" }, { KEY_LN_FR, "Point de rosée" }, { KEY_LN_DE, "Taupunkt" }, { KEY_LN_IT, "Punto di rugiada" }
                }
            },
            {
                KEY_TEXT_CV_ABS_HUMIDITY, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Absolute humidity" }, { KEY_LN_CZ, "Absolutní vlhkost" }, { KEY_LN_NL, "Absoluut Vocht" }, { KEY_LN_PL, "Wilgotność bezwzględna" }, { KEY_LN_ES, "Humedad absoluta" }, { KEY_LN_FR, "Humidité absolue" }, { KEY_LN_DE, "Absolute Luftfeuchtigkeit" }, { KEY_LN_IT, "Umidità assoluta" }
                }
            },
            {
                KEY_TEXT_CV_SPEC_HUMIDITY, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Specific humidity" }, { KEY_LN_CZ, "Specifická vlhkost" }, { KEY_LN_NL, "Specifieke vochtigheid" }, { KEY_LN_PL, "Wilgotność właściwa" }, { KEY_LN_ES, "Humedad específica" }, { KEY_LN_FR, "Humidité spécifique" }, { KEY_LN_DE, "Spezifische Luftfeuchtigkeit" }, { KEY_LN_IT, "Umidità specifica" }
                }
            },
            {
                KEY_TEXT_CV_MIXING_RATIO, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Mixing ratio" }, { KEY_LN_CZ, "Směšovací poměr" }, { KEY_LN_NL, "Mengverhouding" }, { KEY_LN_PL, "Skład mieszaniny" }, { KEY_LN_ES, "Proporción de mezcla" }, { KEY_LN_FR, "Rapport des mélanges" }, { KEY_LN_DE, "Mischungsverhältnis" }, { KEY_LN_IT, "Rapporto di miscelazione" }
                }
            },
            {
                KEY_TEXT_CV_SPEC_ENTHALPY, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Specific enthalpy" }, { KEY_LN_CZ, "Specifická entalpie" }, { KEY_LN_NL, "Specifieke enthalpie" }, { KEY_LN_PL, "Entalpia właściwa" }, { KEY_LN_ES, "Entalpía específica" }, { KEY_LN_FR, "Enthalpie spécifique" }, { KEY_LN_DE, "Spezifische Enthalpie" }, { KEY_LN_IT, "Entalpia specifica" }
                }
            },
            {
                KEY_TEXT_CV_HUMIDEX, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Humidex" }, { KEY_LN_CZ, "Humidex" }, { KEY_LN_NL, "Humidex" }, { KEY_LN_PL, "Humidex" }, { KEY_LN_ES, "Humidex" }, { KEY_LN_FR, "Humidex" }, { KEY_LN_DE, "Humidex" }, { KEY_LN_IT, "Humidex" }
                }
            },
            {
                KEY_TEXT_CV_HEAT_INDEX, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Heat index" }, { KEY_LN_CZ, "Tepelný index" }, { KEY_LN_NL, "Warmte-index" }, { KEY_LN_PL, "Wskaźnik cieplny" }, { KEY_LN_ES, "Índice de calor" }, { KEY_LN_FR, "Indice de chaleur" }, { KEY_LN_DE, "Hitzeindex" }, { KEY_LN_IT, "Indice di calore" }
                }
            },
            {
                KEY_TEXT_BIN, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Binary input" }, { KEY_LN_CZ, "Binární vstup" }, { KEY_LN_NL, "Binaire invoer" }, { KEY_LN_PL, "Wejście binarne" }, { KEY_LN_ES, "Entrada binaria" }, { KEY_LN_FR, "Entrée binaire" }, { KEY_LN_DE, "Digitaleingang" }, { KEY_LN_IT, "Ingresso binario" }
                }
            },
            {
                KEY_TEXT_CALC, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Calculated channel" }, { KEY_LN_CZ, "Vypočtený kanál" }, { KEY_LN_NL, "Berekend kanaal" }, { KEY_LN_PL, "Kanał wyliczany" }, { KEY_LN_ES, "Canal calculado" }, { KEY_LN_FR, "Canal calculé" }, { KEY_LN_DE, "Berechneter Kanal" }, { KEY_LN_IT, "Canale calcolato" }
                }
            },
            {
                KEY_TEXT_OPEN, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Open" }, { KEY_LN_CZ, "Rozepnuto" }, { KEY_LN_NL, "Open" }, { KEY_LN_PL, "Rozwarty" }, { KEY_LN_ES, "Abierto" }, { KEY_LN_FR, "Ouvert" }, { KEY_LN_DE, "Geöffnet" }, { KEY_LN_IT, "Aperto" }
                }
            },
            {
                KEY_TEXT_CLOSED, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Closed" }, { KEY_LN_CZ, "Sepnuto" }, { KEY_LN_NL, "Gesloten" }, { KEY_LN_PL, "Zwarty" }, { KEY_LN_ES, "Cerrado" }, { KEY_LN_FR, "Fermé" }, { KEY_LN_DE, "Geschlossen" }, { KEY_LN_IT, "Chiuso" }
                }
            },
            {
                KEY_TEXT_LOW, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Low" }, { KEY_LN_CZ, "Nízká" }, { KEY_LN_NL, "Laag" }, { KEY_LN_PL, "Niski" }, { KEY_LN_ES, "Bajo" }, { KEY_LN_FR, "Bas" }, { KEY_LN_DE, "Niedrig" }, { KEY_LN_IT, "Basso" }
                }
            },
            {
                KEY_TEXT_HIGH, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "High" }, { KEY_LN_CZ, "Vysoká" }, { KEY_LN_NL, "Hoog" }, { KEY_LN_PL, "Wysoki" }, { KEY_LN_ES, "Alto" }, { KEY_LN_FR, "Haut" }, { KEY_LN_DE, "Hoch" }, { KEY_LN_IT, "Alto" }
                }
            },
            {
                KEY_TEXT_DRY, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Dry" }, { KEY_LN_CZ, "Sucho" }, { KEY_LN_NL, "Droog" }, { KEY_LN_PL, "Suchy" }, { KEY_LN_ES, "Seco" }, { KEY_LN_FR, "Sec" }, { KEY_LN_DE, "Trocken" }, { KEY_LN_IT, "Asciutto" }
                }
            },
            {
                KEY_TEXT_FLOODED, new Dictionary<string, string>
                {
                    { KEY_LN_EN, "Flooded" }, { KEY_LN_CZ, "Zaplaveno" }, { KEY_LN_NL, "Vloed" }, { KEY_LN_PL, "Zalany" }, { KEY_LN_ES, "Inundado" }, { KEY_LN_FR, "Inondé" }, { KEY_LN_DE, "Überflutet" }, { KEY_LN_IT, "Allagato" }
                }
            }
        };

        /// <summary>
        /// Gets the sensor type ID from sensor quantity state code.
        /// </summary>
        public Dictionary<int, string> StatTypes = new Dictionary<int, string>
        {
            { CODE_STAT_UNKNOWN, TYPE_STAT }, { CODE_STAT_NONE, TYPE_STAT }, { CODE_STAT_TEMP_DALLAS_INT, TYPE_STAT }, { CODE_STAT_TEMP_HYT, TYPE_STAT }, { CODE_STAT_TEMP_PT1000_1, TYPE_STAT }, { CODE_STAT_TEMP_PT1000_2, TYPE_STAT }, { CODE_STAT_RH_HYT, TYPE_STAT }, { CODE_STAT_CV_HYT, TYPE_CV }, { CODE_STAT_PRESS, TYPE_STAT }, { CODE_STAT_CO2, TYPE_STAT }, { CODE_STAT_BIN_1, TYPE_STAT }, { CODE_STAT_BIN_2, TYPE_STAT }, { CODE_STAT_BIN_3, TYPE_STAT }, { CODE_STAT_CALC, TYPE_STAT },

            { CODE_STAT_DIGI1_1, TYPE_DIGI }, { CODE_STAT_DIGI1_2, TYPE_DIGI }, { CODE_STAT_DIGI1_3, TYPE_DIGI }, { CODE_STAT_DIGI2_1, TYPE_DIGI }, { CODE_STAT_DIGI2_2, TYPE_DIGI }, { CODE_STAT_DIGI2_3, TYPE_DIGI },

            { CODE_STAT_DALLAS1_1, TYPE_DALLAS }, { CODE_STAT_DALLAS1_2, TYPE_DALLAS }, { CODE_STAT_DALLAS2_1, TYPE_DALLAS }, { CODE_STAT_DALLAS2_2, TYPE_DALLAS }, { CODE_STAT_DALLAS3_1, TYPE_DALLAS }, { CODE_STAT_DALLAS3_2, TYPE_DALLAS }, { CODE_STAT_DALLAS4_1, TYPE_DALLAS }, { CODE_STAT_DALLAS4_2, TYPE_DALLAS }
        };

        /// <summary>
        /// Gets the sensor quantity type from sensor quantity state code.
        /// </summary>
        public Dictionary<int, string> StatQuantities = new Dictionary<int, string>
        {
            { CODE_STAT_UNKNOWN, KEY_TEXT_NONE }, { CODE_STAT_NONE, KEY_TEXT_NONE }, { CODE_STAT_TEMP_DALLAS_INT, KEY_TEXT_TEMP }, { CODE_STAT_TEMP_HYT, KEY_TEXT_TEMP }, { CODE_STAT_TEMP_PT1000_1, KEY_TEXT_TEMP }, { CODE_STAT_TEMP_PT1000_2, KEY_TEXT_TEMP }, { CODE_STAT_RH_HYT, KEY_TEXT_RH }, { CODE_STAT_PRESS, KEY_TEXT_PRESS }, { CODE_STAT_CO2, KEY_TEXT_CO2 }, { CODE_STAT_BIN_1, KEY_TEXT_BIN }, { CODE_STAT_BIN_2, KEY_TEXT_BIN }, { CODE_STAT_BIN_3, KEY_TEXT_BIN }, { CODE_STAT_CALC, KEY_TEXT_CALC }
        };

        /// <summary>
        /// Gets the Calculated Value quantity type from Calculated Value quantity code.
        /// </summary>
        public Dictionary<int, string> CvQuantities = new Dictionary<int, string>
        {
            { CODE_CV_DEW_POINT, KEY_TEXT_CV_DEW_POINT }, { CODE_CV_ABSOLUTE_HUMIDITY, KEY_TEXT_CV_ABS_HUMIDITY }, { CODE_CV_SPECIFIC_HUMIDITY, KEY_TEXT_CV_SPEC_HUMIDITY }, { CODE_CV_MIXING_RATIO, KEY_TEXT_CV_MIXING_RATIO }, { CODE_CV_SPECIFIC_ENTHALPY, KEY_TEXT_CV_SPEC_ENTHALPY }, { CODE_CV_HUMIDEX, KEY_TEXT_CV_HUMIDEX }, { CODE_CV_HEAT_INDEX, KEY_TEXT_CV_HEAT_INDEX }
        };

        /// <summary>
        /// Gets the sensor type ID from DIGI quantity code.
        /// </summary>
        public Dictionary<int, string> DigiTypes = new Dictionary<int, string>
        {
            { CODE_DIGI_UNKNOWN, TYPE_DIGI }, { CODE_DIGI_UNUSED, TYPE_DIGI }, { CODE_DIGI_TEMP, TYPE_DIGI }, { CODE_DIGI_RH, TYPE_DIGI }, { CODE_DIGI_CV, TYPE_CV }, { CODE_DIGI_CO2, TYPE_DIGI }, { CODE_DIGI_PRESS, TYPE_DIGI }
        };

        /// <summary>
        /// Gets the sensor quantity type from DIGI quantity code.
        /// </summary>
        public Dictionary<int, string> DigiQuantities = new Dictionary<int, string>
        {
            { CODE_DIGI_UNKNOWN, KEY_TEXT_NONE }, { CODE_DIGI_UNUSED, KEY_TEXT_UNUSED }, { CODE_DIGI_TEMP, KEY_TEXT_TEMP }, { CODE_DIGI_RH, KEY_TEXT_RH }, { CODE_DIGI_CO2, KEY_TEXT_CO2 }, { CODE_DIGI_PRESS, KEY_TEXT_PRESS }
        };

        /// <summary>
        /// Gets the sensor type ID from Dallas quantity code.
        /// </summary>
        public Dictionary<int, string> DallasTypes = new Dictionary<int, string>
        {
            { CODE_DALLAS_UNKNOWN, TYPE_DALLAS }, { CODE_DALLAS_UNUSED, TYPE_DALLAS }, { CODE_DALLAS_TEMP, TYPE_DALLAS }, { CODE_DALLAS_RH, TYPE_DALLAS }
        };

        /// <summary>
        /// Gets the sensor quantity type from Dallas quantity code.
        /// </summary>
        public Dictionary<int, string> DallasQuantities = new Dictionary<int, string>
        {
            { CODE_DALLAS_UNKNOWN, KEY_TEXT_NONE }, { CODE_DALLAS_UNUSED, KEY_TEXT_UNUSED }, { CODE_DALLAS_TEMP, KEY_TEXT_TEMP }, { CODE_DALLAS_RH, KEY_TEXT_RH }
        };

        public Dictionary<int, string> BinDryContactTexts = new Dictionary<int, string>
        {
            { BIN_STATE_0, KEY_TEXT_OPEN }, { BIN_STATE_1, KEY_TEXT_CLOSED }
        };

        /// <summary>
        /// Shares the 0 and 1 keys with BinDryContactTexts and BinFloodDetectorTexts. Choosing
        /// among the three tables picks the wording, not the state.
        /// </summary>
        public Dictionary<int, string> BinVoltageContactTexts = new Dictionary<int, string>
        {
            { BIN_STATE_0, KEY_TEXT_LOW }, { BIN_STATE_1, KEY_TEXT_HIGH }
        };

        /// <summary>
        /// Both values must stay keys of Texts, or the text lookup for that state throws.
        /// </summary>
        public Dictionary<int, string> BinFloodDetectorTexts = new Dictionary<int, string>
        {
            { BIN_STATE_0, KEY_TEXT_DRY }, { BIN_STATE_1, KEY_TEXT_FLOODED }
        };

        #endregion
    }
}
