/*
 * Fades a screen image in once temperature passes _extraValue. With _extraValue 60 and a maximum
 * of 100, temperature 80 gives alpha (80 − 60) / 40 = 0.5; at or below 60 the clamp holds alpha at
 * 0.
 */
using Game._Scripts.HeatSystem;
using UnityEngine;
using UnityEngine.UI;

public class Death : MonoBehaviour
{
    [SerializeField] private Image _image;
    [SerializeField] private float _extraValue;

    private void Update()
    {
        float temperature = HeatService.Instance.Temperature;

        float currentExtra = 0;
        if (temperature > _extraValue)
        {
            currentExtra = temperature;
        }

        Color color = _image.color;
        color.a = Mathf.Clamp((currentExtra - _extraValue) / (HeatService.Instance.MaxTemperature - _extraValue), 0, 1);
        _image.color = color;

    }
}
