/*
 * Holds one forecast entry; TemperatureF truncates TemperatureC divided by 0.5556, so 20 gives 35
 * plus 32, which is 67.
 */
using System;

namespace SistemaDeFarmaciasAPI
{
    public class WeatherForecast
    {
        public DateTime Date { get; set; }

        public int TemperatureC { get; set; }

        public int TemperatureF => 32 + (int)(TemperatureC / 0.5556);

        public string Summary { get; set; }
    }
}
