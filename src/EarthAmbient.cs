/*
 * Scrolls two objects upward at _speed units per second. Once either reaches _endY, it drops back
 * to _startY with a random extra yaw, giving an endless loop of passing scenery.
 */
using UnityEngine;

public class EarthAmbient : MonoBehaviour
{
    [SerializeField] private float _startY = -7f;
    [SerializeField] private float _endY = 7f;
    [SerializeField] private float _speed;
    [SerializeField] private GameObject _first;
    [SerializeField] private GameObject _second;

    /// <summary>
    /// Because the flag is static, Disable pauses every instance at once. OnDestroy sets it back to
    /// true so that a reloaded scene starts moving again.
    /// </summary>
    private static bool _enabled = true;

    private void Update()
    {
        if (!_enabled)
        {
            return;
        }

        if (_first.transform.position.y >= _endY)
        {
            _first.transform.position = new Vector3(_first.transform.position.x, _startY, _first.transform.position.z);
            // Pitch and roll reset to zero, and the yaw gains a whole-degree offset from 0 to 359,
            // because the integer Random.Range excludes its upper bound.
            _first.transform.rotation = Quaternion.Euler(0f, _first.transform.rotation.eulerAngles.y + Random.Range(0, 360), 0f);
        }

        if (_second.transform.position.y >= _endY)
        {
            _second.transform.position = new Vector3(_second.transform.position.x, _startY, _second.transform.position.z);
            _second.transform.rotation = Quaternion.Euler(0f, _second.transform.rotation.eulerAngles.y + Random.Range(0, 360), 0f);
        }

        _first.transform.Translate(Vector3.up * Time.deltaTime * _speed);
        _second.transform.Translate(Vector3.up * Time.deltaTime * _speed);
    }

    public static void Enable()
    {
        _enabled = true;
    }

    public static void Disable()
    {
        _enabled = false;
    }

    private void OnDestroy()
    {
        _enabled = true;
    }
}
