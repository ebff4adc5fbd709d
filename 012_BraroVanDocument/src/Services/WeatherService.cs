using System;
using System.Collections.Generic;

namespace BraroVan.Document.Services
{
    /// <summary>
    /// One forecast day. Max and Min are in the parent WeatherData's TempUnit.
    /// </summary>
    public sealed class WeatherDaily
    {
        public DateTime Date { get; set; }
        public int Code { get; set; }
        public double Max { get; set; }
        public double Min { get; set; }
    }

    public sealed class WeatherData
    {
        public string Location { get; set; }
        public double CurrentTemp { get; set; }
        public int CurrentCode { get; set; }
        public double Wind { get; set; }
        public string TempUnit { get; set; }          // "°C" or "°F"
        public string WindUnit { get; set; }          // "km/h" or "mph"
        public List<WeatherDaily> Daily { get; set; } = new List<WeatherDaily>();
        public DateTime FetchedUtc { get; set; }
        /// <summary>
        /// False means the fields hold no usable forecast. Callers check this before reading the
        /// values.
        /// </summary>
        public bool Ok { get; set; }
        public string ConfiguredLocation { get; set; }
        /// <summary>
        /// Goes with the unit strings: true pairs with °F and mph, false with °C and km/h.
        /// </summary>
        public bool Imperial { get; set; }
    }
}
