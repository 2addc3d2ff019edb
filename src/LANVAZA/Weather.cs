/*
 * A Character whose constructor gives it a WeatherData, exposed through a typed CharacterData.
 */
using GameFramework;

namespace LANVAZA
{
    public class Weather : Character
    {
        public Weather()
        {
            base.CharacterData = new WeatherData();
        }

        public new WeatherData CharacterData { get { return (WeatherData)base.CharacterData; } }
    }
}
