using UnityEngine;
using TMPro;

public class LocalizeTextMeshPro : MonoBehaviour
{
    [SerializeField] private string _LocalizationTagOverride = string.Empty;

    // Use this for initialization
    void Start ()
    {
        TextMeshPro tmp = GetComponent<TextMeshPro>();
        // The text typed into the component is the key unless an override is set. The translation
        // then replaces it.
        string text = _LocalizationTagOverride != string.Empty ? _LocalizationTagOverride : tmp.text;
        tmp.text = LocalizationManager.Instance.Get(text);
    }

    // Update is called once per frame
    void Update ()
    {

    }
}
