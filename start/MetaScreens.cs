using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// What the screens of the progress and meta jobs (missions, login bonus, notices, marbles, settings) hold in their
    /// prefabs beyond what the rule gives (start/Windows.cs): the start panel stays open under the dialogs it opens; the notice's incentive button, the
    /// settings' sound switches and language buttons take a tap; the
    /// windows' open and close animations (SE9AnimationManager's clips, one for each AnimationType) are blank clips.
    /// </summary>
    public static class MetaScreens
    {
        public static void Register(SceneBuilder s)
        {
            var panel = Resources.Load("UI/Panel/LSStartingPanel") as GameObject;
            if (panel != null) SceneBuilder.Set(panel.GetComponent("LSStartingPanel"), "forceClose", false);

            // The notice's incentive button takes a tap.
            var notice = Resources.Load("UI/Dialog/LSNoticeDialog") as GameObject;
            var incentive = notice == null ? null : notice.transform.Find("incentiveButton");
            if (incentive != null) s.Add(incentive.gameObject, "BoxCollider");

            // The settings' sound switches take a tap; each language button asks for its language by its number (the
            // order of LSUserLanguage.GetAllAvailableLanguages).
            var settings = Resources.Load("UI/Dialog/LSAppSettingsDialog") as GameObject;
            foreach (var box in new[] { "bgmCheckBox", "soundEffectCheckBox" })
            {
                var part = settings == null ? null : settings.transform.Find(box);
                if (part != null) s.Add(part.gameObject, "BoxCollider");
            }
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
    }
}
