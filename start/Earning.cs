using UnityEngine;

namespace TallaZa.Start
{
    /// <summary>
    /// The HUD's part for gathering items in town, a blank placeholder: the pop-item collection panel (LSPopItemCollectionPanel,
    /// which every item on the street reads when tapped) with its mode title, hidden until its mode is on.
    /// </summary>
    public static class Earning
    {
        public static void Hud(SceneBuilder s, GameObject ui2d)
        {
            var panel = s.Child(ui2d, "LSPopItemCollectionPanel");
            s.Fill(s.Add(panel, "LSPopItemCollectionPanel"), 1);
        }
    }
}
