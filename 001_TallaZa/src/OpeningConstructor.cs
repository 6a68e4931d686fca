/*
 * Builds the opening from its prefab and later tears it down. ConstructOpening instantiates the
 * root, initializes its dialog controller and then its sequence, and raises OnOpeningConstructed.
 * DeConstructOpening waits until the sequence reports it can be removed, destroys the root, marks
 * the play button as pushed and raises OnOpeningDeConstructed.
 */
using UnityEngine;
using System.Collections;

public class OpeningConstructor : SE9Singleton<OpeningConstructor>
{
    public const string PREFAB_OPENING_ROOT_PATH = "Prefab/OpeningConstructor/OpeningRoot";

    private GameObject openingRoot;

    public System.Action OnOpeningConstructed;
    public System.Action OnOpeningDeConstructed;

    public void ConstructOpening()
    {
        var prefab = Resources.Load(PREFAB_OPENING_ROOT_PATH);
        openingRoot = (GameObject)Instantiate(prefab);

        var textCtrl = openingRoot.GetComponentInChildren<LSOpeningDialogController>();
        textCtrl.Initialize();

        var seqCtrl = openingRoot.GetComponentInChildren<LSOpeningSequence>();
        seqCtrl.Initialize();

        if (OnOpeningConstructed != null)
        {
            OnOpeningConstructed();
        }
    }

    public SE9TriedCoroutine DeConstructOpening()
    {
        return TryCoroutine(_DeConstructOpening());
    }

    private IEnumerator _DeConstructOpening()
    {
        // Polls once per frame.
        while (!LSOpeningSequence.Instance.IsDeconstructable)
        {
            yield return null;
        }

        Destroy(openingRoot);

        LSGameManager.WasPlayButtonPushed = true;

        if (OnOpeningDeConstructed != null)
        {
            OnOpeningDeConstructed();
        }
    }
}
