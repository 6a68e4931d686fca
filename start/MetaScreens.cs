using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// What the screens of the progress and meta jobs (missions, login bonus, notices, marbles, settings, reset) hold in
    /// their prefabs beyond what the rule gives (start/Windows.cs): the start panel stays open under the dialogs it opens;
    /// the buttons the windows listen to take a tap; the language buttons send their language's number; the windows'
    /// open and close animations (SE9AnimationManager's clips, one for each AnimationType) are blank clips.
    /// </summary>
    public static class MetaScreens
    {
        public static void Register(SceneBuilder s)
        {
            var panel = Resources.Load("UI/Panel/LSStartingPanel") as GameObject;
            if (panel != null) SceneBuilder.Set(panel.GetComponent("LSStartingPanel"), "forceClose", false);

            // Buttons the windows listen to (UIEventListener, UICheckbox) take a tap: the notice's incentive button, the
            // reset confirmation's OK and cancel, the settings' sound switches.
            Tappable(s, "UI/Dialog/LSNoticeDialog", "incentiveButton");
            Tappable(s, "UI/Overlap/LSResetPlayerDataOverlap", "uiOkButton", "uiCancelButton");
            Tappable(s, "UI/Dialog/LSAppSettingsDialog", "bgmCheckBox", "soundEffectCheckBox");

            // Each language button asks for its language by its number (the order of LSUserLanguage.GetAllAvailableLanguages).
            var languages = Resources.Load("UI/Overlap/LSLanguageSettingsOverlap") as GameObject;
            var buttons = new[] { "japaneseButton", "englishButton", "chineseButton", "thaiButton" };
            for (int i = 0; languages != null && i < buttons.Length; i++)
            {
                var button = languages.transform.Find(buttons[i]);
                if (button == null) continue;
                s.Add(button.gameObject, "BoxCollider");
                var message = s.Add(button.gameObject, "SE9ButtonMessage");
                SceneBuilder.Set(message, "target", languages);
                SceneBuilder.Set(message, "methodName", "ChangeLanguageRequest");
                SceneBuilder.Set(message, "argument", (i + 1).ToString());
            }

            var animations = s.Root("SE9AnimationManager");
            var types = SceneBuilder.FindType("SE9AnimationManager+AnimationType");
            var manager = s.Add(animations, "SE9AnimationManager");
            if (types != null && manager != null)
            {
                var clips = new System.Collections.Generic.List<AnimationClip>();
                foreach (var name in System.Enum.GetNames(types)) clips.Add(new AnimationClip { name = name });
                SceneBuilder.Set(manager, "animationClip", clips.ToArray());
            }
            s.Activate(animations);
        }

        /// <summary>Gives the window's named children a collider, as the prefab's buttons have.</summary>
        static void Tappable(SceneBuilder s, string window, params string[] children)
        {
            var go = Resources.Load(window) as GameObject;
            foreach (var name in children)
            {
                var part = go == null ? null : go.transform.Find(name);
                if (part != null && part.GetComponent<Collider>() == null) s.Add(part.gameObject, "BoxCollider");
            }
        }
    }
}
