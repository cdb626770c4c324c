// Stand-in for NGUI's UILocalize: keeps the UILabel on its object showing the text of key in the current language.
using UnityEngine;

public class UILocalize : MonoBehaviour
{
    public string key;

    void OnEnable()
    {
        Localization.onLocalize += OnLocalize;
        OnLocalize();
    }

    void OnDisable()
    {
        Localization.onLocalize -= OnLocalize;
    }

    void OnLocalize()
    {
        if (this == null || string.IsNullOrEmpty(key)) return;
        UILabel label = GetComponent<UILabel>();
        if (label != null)
        {
            label.text = Localization.Get(key);
        }
    }
}
