/*
 * Shows the warehouse panel only while the current scene is the warehouse, creating it lazily from
 * a prefab under Root2d, and its back button returns to the loft scene.
 */
using UnityEngine;

public class LSWarehousePanel : MonoBehaviour
{
    private const string PREFAB_PATH = "UI/Etc/LSWarehousePanel";
    private static LSWarehousePanel instance;
    
    public UIButtonMessage backButton;
    
    /// <summary>
    /// Meant to be called on scene changes. It hides an existing panel in any scene other than
    /// Warehouse and creates no panel there.
    /// </summary>
    static public void SettingPanel()
    {
        if (LSGameManager.CurrentScene == scenes_id.Warehouse)
        {
            if (instance == null)
            {
                CreateInstance();
            }
            instance.gameObject.SetActive(true);
        }
        else
        {
            if (instance != null)
            {
                instance.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the panel before switching to the Loft scene.
    /// </summary>
    private void OnBackClick()
    {
        gameObject.SetActive(false);
        LSGameManager.Instance.SwitchScene(scenes_id.Loft);
    }

    /// <summary>
    /// Does nothing if a panel already exists. If no Root2d object is found, instance stays null.
    /// </summary>
    private static void CreateInstance()
    {
        if (instance != null)
        {
            return;
        }

        GameObject root2d = GameObject.FindWithTag("Root2d");
        if (root2d != null)
        {
            GameObject loadPanel = Resources.Load<GameObject>(PREFAB_PATH);
            GameObject obj = NGUITools.AddChild(root2d, loadPanel);
            instance = obj.GetComponent<LSWarehousePanel>();
        }
    }
}
