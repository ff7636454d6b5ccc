/*
 * Holds one temperature and pressure sample with its uptime for Newtonsoft.Json output. A value
 * equal to its declared default is omitted from the JSON.
 */
using SensorHub.Servers.JsonFormat;
using Newtonsoft.Json;
using System.ComponentModel;

namespace SensorHub.TempPressure
{
    public class TempPressureDatasJson : DatasJson
    {
        private float _temp;
        private float _pressure;

        /// <summary>
        /// With DefaultValueHandling.Ignore, a temperature of -127, the no-reading value used by
        /// TempPressure, is left out of the JSON; pressure does the same with -1.
        /// </summary>
        [DefaultValue(-127f), JsonProperty("temperature", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public float temperature { get { return _temp; } set { _temp = value; } }

        [JsonProperty("pressure", DefaultValueHandling = DefaultValueHandling.Ignore), DefaultValue(-1f)]
        public float pressure { get { return _pressure; } set { _pressure = value; } }

        public TempPressureDatasJson(string uptime, float temperature, float press)
        {
            base.uptime = uptime;
            this.temperature = temperature;
            this.pressure = press;
        }
    }
}
