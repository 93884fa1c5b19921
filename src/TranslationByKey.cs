using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// Beside a Text: shows the text of the language file under key.
/// </summary>
[RequireComponent(typeof(Text))]
public class TranslationByKey : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        ReloadString();
    }

    /// <summary>
    /// Sets the text again, for a new key or language.
    /// </summary>
    public void ReloadString()
    {
        GetComponent<Text>().text = LanguageManager.Instance.GetTextValue(key);
    }
}
