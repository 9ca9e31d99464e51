using UnityEngine;

/// <summary>
/// Sunny or rainy weather over the map; the rain shows only while it is rainy.
/// </summary>
public class WeatherSystem : Singleton<WeatherSystem> {
    public enum Weather {
        Sunny,
        Rainy
    }

    public ParticleSystem rain;

    public void Init() {
        ChangeWeather(Weather.Sunny);
    }

    public void Clear() {
        ChangeWeather(Weather.Sunny);
    }

    public void ChangeWeather(Weather weather) {
        bool rainy = weather == Weather.Rainy;
        rain.gameObject.SetActive(rainy);
        if (rainy) {
            rain.Play();
        } else {
            rain.Stop();
        }
    }
}
