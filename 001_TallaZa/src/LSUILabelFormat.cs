/*
 * Sets the sibling UILabel's text by formatting the key, or its localized value, with the given
 * parameters.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class LSUILabelFormat : MonoBehaviour
{
    public string key;
    public bool localize = true;
    
    private bool started;

    public void SetFormatParams(params object[] params_)
    {
        var label = GetComponent<UILabel>();
        if (label == null)
        {
            return;
        }
	   
        string localized;
        // An empty key produces an empty format string. When localize is false, the key itself is
        // used as the format.
        if (string.IsNullOrEmpty(key))
        {
            localized = string.Empty;
        }
        else if (localize)
        {
            var loc = Localization.instance;
            localized = loc.Get(key);
        }
        else
        {
            localized = key;
        }
        
        // For example, if the key resolves to "Day {0}" and the parameter is 3, the label reads
        // "Day 3".
        label.text = string.Format(localized, params_);
    }
}
