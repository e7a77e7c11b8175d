/*
 * Refreshes a terminal display every frame. The slider follows depth progress, the text shows
 * depth in whole metres, and each label is shown only while its paired object reports IsActive.
 */
using Game._Scripts.DeepSystem;
using Game._Scripts.Interactables.Navigation;
using Game._Scripts.Interactions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainTerminal : MonoBehaviour
{
    [SerializeField] private Slider _slider;
    [SerializeField] private TMP_Text _text;
    [SerializeField] private SerializedPair<EventableObject, TMP_Text> _navi;
    [SerializeField] private SerializedPair<EventableObject, TMP_Text> _echo;
    [SerializeField] private SerializedPair<EventableObject, TMP_Text> _ochl;
    [SerializeField] private SerializedPair<EventableObject, TMP_Text> _ples;
    [SerializeField] private SerializedPair<EventableObject, TMP_Text> _power;

    private void Update()
    {
        _slider.value = DeepService.Instance.Progress;
        // The int cast drops the fraction, so a depth of 123.9 prints as "123 m".
        _text.text = ((int)DeepService.Instance.Depth).ToString() + " m";
        _echo.Value.gameObject.SetActive(_echo.Key.IsActive);
        _ochl.Value.gameObject.SetActive(_ochl.Key.IsActive);
        _ples.Value.gameObject.SetActive(_ples.Key.IsActive);
        _power.Value.gameObject.SetActive(_power.Key.IsActive);
        _navi.Value.gameObject.SetActive(_navi.Key.IsActive);
    }
}
