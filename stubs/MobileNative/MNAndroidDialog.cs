// Stand-in for Mobile Native Popups' MNAndroidDialog and MNAndroidMessage (Android's native alert).
// There is no device screen: the popup is a GameObject holding its title, message and button labels,
// and, as on a device until the player taps a button, it dispatches nothing.
using UnityEngine;

public enum MNDialogResult
{
    YES,
    NO,
}

public abstract class MNAndroidPopupBase : MNPopup
{
    protected static T CreatePopup<T>(string title, string message) where T : MNAndroidPopupBase
    {
        var popup = new GameObject(typeof(T).Name).AddComponent<T>();
        popup.title = title;
        popup.message = message;
        return popup;
    }
}

public class MNAndroidDialog : MNAndroidPopupBase
{
    public string yes;
    public string no;

    public static MNAndroidDialog Create(string title, string message, string yes, string no)
    {
        var dialog = CreatePopup<MNAndroidDialog>(title, message);
        dialog.yes = yes;
        dialog.no = no;
        return dialog;
    }
}

public class MNAndroidMessage : MNAndroidPopupBase
{
    public string ok;

    public static MNAndroidMessage Create(string title, string message, string ok)
    {
        var popup = CreatePopup<MNAndroidMessage>(title, message);
        popup.ok = ok;
        return popup;
    }
}
