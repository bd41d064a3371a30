using System;
using System.Globalization;

namespace SistemaDeFarmaciasAPI.Util
{
    /// <summary>
    /// Biblioteca de calculos
    /// </summary>
    public class Calculations
    {
        

        /// <summary>
        /// Coordinates arrive as text in decimal degrees. The result is in kilometres.
        /// </summary>
        public static double DistanceCalculation(string slat1, string slon1, string slat2, string slon2)
        {
            CultureInfo english = new CultureInfo("en-US");
            //Acepta double pero existen errores de conversion por formato CultureInfo
            //(acepta . y ,) -- Existen clientes que envian el formato con , por lo tanto
            //usaremos el parse con el CultureInfo "en-US" que es el formato con .
            try
            {
                double lat1 = System.Convert.ToDouble(slat1, english);
                double lon1 = System.Convert.ToDouble(slon1, english);
                double lat2 = System.Convert.ToDouble(slat2, english);
                double lon2 = System.Convert.ToDouble(slon2, english);

                double dLat1InRad = Math.PI * lat1 / 180;
                double dLat2InRad = Math.PI * lat2 / 180;

                double dLongitude = lon1 - lon2;
                double dLongitudeInRad = Math.PI * dLongitude / 180;

                // Intermediate result c (great circle distance in Radians).
                double c = Math.Sin(dLat1InRad) * Math.Sin(dLat2InRad) + Math.Cos(dLat1InRad) * Math.Cos(dLat2InRad) * Math.Cos(dLongitudeInRad);
                c = Math.Acos(Math.Min(c, 1));

                // Radians to degrees. Each degree of arc is then 60 nautical miles, times 1.1515
                // for statute miles, times 1.609344 for km. One degree ≈ 69.09 mi ≈ 111.19 km.
                c = c * 180 / Math.PI;
                c = c * 60 * 1.1515;

                return c * 1.609344;
            }
            catch 
            {
                // Any parse failure yields this large value instead of an exception.
                return 999999999;
            }
        }

    }
}
