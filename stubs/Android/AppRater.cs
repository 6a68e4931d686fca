// Stand-in for the Java side of the app-rating prompt (jp.hottea.AppRater), reached by AppRating.Setup. The prompt is a
// system dialog that asks for a store review; there is no screen here, so setup only records what it would ask.
using UnityEngine;

namespace JavaSide
{
    [JavaClass("jp.hottea.AppRater")]
    public sealed class AppRater
    {
        public string Title { get; private set; }

        public void setup(string title, string message, string btnLater, string btnOK, string appID, int daysUntilPrompt, int usesUntilPrompt, bool previewMode)
        {
            Title = title;
            Debug.Log("AppRater: review prompt \"" + title + "\" set up (no screen here)");
        }
    }
}
