// Stand-in for Mobile Native Popups' MNAndroidDialog and MNAndroidMessage (Android's native alert).
// There is no device: the popup is a GameObject that, on the next frame, answers as if the
// player pressed its positive button (yes / ok), dispatching "complete" with MNDialogResult.YES,
// and then removes itself.
using UnityEngine;

public enum MNDialogResult
{
    YES,
    NO,
}

public abstract class MNAndroidPopupBase : MNPopup
{
    bool answered;
    int createdFrame;

    void Update()
    {
        if (answered || Time.frameCount <= createdFrame)
            return;
        answered = true;
        dispatch("complete", MNDialogResult.YES);
        Destroy(gameObject);
    }

    protected static T CreatePopup<T>(string title, string message) where T : MNAndroidPopupBase
    {
        var popup = new GameObject(typeof(T).Name).AddComponent<T>();
        popup.title = title;
        popup.message = message;
        popup.createdFrame = Time.frameCount;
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
