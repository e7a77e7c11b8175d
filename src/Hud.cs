using UnityEngine;

/// <summary>
/// The crosshair. Boot and the close-up machines switch it with Enable and Disable.
/// </summary>
public class Hud : MonoBehaviour
{
    private static Hud _instance;
    public static Hud Instance => _instance;

    [SerializeField] private GameObject _hud;

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void Enable()
    {
        _hud.SetActive(true);
    }

    public void Disable()
    {
        _hud.SetActive(false);
    }

    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}
