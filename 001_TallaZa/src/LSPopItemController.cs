/*
 * Chooses which popup item of each group to offer and publishes them through ResultContainer.
 * Start sorts the dataset's items into four group lists, and ProcessPopLogic then runs every
 * processTime seconds (600 by default) and reschedules itself. Each run gives every item a fresh
 * random percent, keeps the highest-scoring item per group, and orders the winners by the
 * dataset's sectionFill. Until the first run, ResultContainer holds only nulls. Instance finds the
 * component in the scene or creates one on a new GameObject.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// 吹きだしを出す設定
/// </summary>
public class
    LSPopItemController : MonoBehaviour
{
    /// <summary>
    /// 吹き出しの確率を求めるためのデータセットリスト
    /// </summary>
    public DataSetGroupItem groupItemData;
    /// <summary>
    /// 吹き出しを残す秒数
    /// </summary>
    public float processTime = 600;
    /// <summary>
    /// 確率を俺る吹きだし
    /// </summary>
    private Dictionary<SerializableGroupItem.GroupEnumId, List<SerializableGroupItem>> poolItem;
    /// <summary>
    /// 吹き出し設置ロジック的なスクリプト
    /// </summary>
    private static LSPopItemController instance;

    /// <summary>
    /// 吹き出し設置ロジック的なスクリプト
    /// </summary>
    public static LSPopItemController Instance
    {
        // Looks up an existing component first and only creates a new GameObject when the scene
        // has none, so Instance does not return null.
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType(typeof(LSPopItemController))
                as LSPopItemController;
            }

            if (instance == null)
            {
                var instanceObject = new GameObject("LSPopItemController");
                instance = instanceObject.AddComponent(typeof(LSPopItemController))
                as LSPopItemController;
            }
            return instance;
        }
    }

    #region
    /// <summary>
    /// 結果としてもらうための配列
    /// 設定した配置数を上限にする
    /// </summary>
    public SerializableGroupItem[] ResultContainer { get; private set; }
    void OnApplicationQuit()
    {
        Destroy(instance);
    }
    #endregion

    // Use this for initialization
    void Start()
    {
        // Without a dataset or items nothing is scheduled and ResultContainer stays unassigned.
        if (this.groupItemData == null || this.groupItemData.groupItem.Count <= 0)
        {
            SE9Logger.LogWarning(this.gameObject.name + " no group item dataset valid has been found !");
            return;
        }
        this.Iniialize();
        this.Invoke("ProcessPopLogic", this.processTime);
    }
    /// <summary>
    /// 振り分けた吹き出しをログに出すメソッド
    /// </summary>
    void LogInfo()
    {
        foreach (var dicion in this.poolItem)
        {
            var groupId = dicion.Key;
            foreach (var container in dicion.Value)
            {
                var itemName = container.name;
                var defineText = string.Format("in {0} pushed {1} item", groupId, itemName);
                SE9Logger.LogDebug(defineText);
            }
        }
    }
    /// <summary>
    /// 便宜的に呼びだす派生Invoke
    /// </summary>
    public void ProcessPopLogic()
    {
        SE9Logger.LogDebug(this.gameObject.name + " process pop item logic...");
        this.AssignPercent();
        var pickResult = this.ComparePercent();

        this.ResultContainer = this.SetContainer(pickResult);
        // Rescheduling itself turns the single Invoke from Start into a repeating loop.
        this.Invoke("ProcessPopLogic", this.processTime);
    }
    /// <summary>
    ///  確率決定
    /// </summary>
    private void Iniialize()
    {
        SE9Logger.LogDebug(this.gameObject.name + " initialize...");
        this.ResultContainer = new SerializableGroupItem[this.groupItemData.sectionFill.Length];
        // All four GroupEnumId values get a list, so the Add below finds a list for any item's
        // groupId.
        this.poolItem = new Dictionary<SerializableGroupItem.GroupEnumId, List<SerializableGroupItem>>
        {
            {SerializableGroupItem.GroupEnumId.GrpA, new List<SerializableGroupItem>()},
            {SerializableGroupItem.GroupEnumId.GrpB, new List<SerializableGroupItem>()},
            {SerializableGroupItem.GroupEnumId.GrpC, new List<SerializableGroupItem>()},
            {SerializableGroupItem.GroupEnumId.GrpD, new List<SerializableGroupItem>()} 
        };
        foreach (var anItem in this.groupItemData.groupItem)
        {
            this.poolItem[anItem.groupId].Add(anItem);
        }
        this.LogInfo();
    }

    /// <summary>
    /// 確率を作るメソッド
    /// </summary>
    private void AssignPercent()
    {
        // Each group starts from a budget of 100; every item draws a random share of what is left,
        // stores its floor, and the budget drops by the unfloored draw, while the last item gets
        // the floor of the remainder plus 1. Two items: a draw of 62.7 stores 62 and leaves 37.3,
        // then the last gets 38; a single item gets 101.
        foreach (var anItem in this.poolItem)
        {
            float sumpercent = 100;
            var group = anItem;
            for (int current = group.Value.Count, i = 0; i < current; i++)
            {
                float currentPercent = UnityEngine.Random.Range(0f, sumpercent);
                group.Value[i].percent = (i == current - 1)
                    ? Mathf.Floor(sumpercent + 1)
                    : Mathf.Floor(currentPercent);

                sumpercent -= currentPercent;
            }
        }
    }
    /// <summary>
    /// 確率によって地獄篩にかけられるメソッド
    /// </summary>
    /// <returns></returns>
    private SerializableGroupItem[] ComparePercent()
    {
        // The array is sized by totalItemCount and indexed by the group's enum value (GrpA 0 to
        // GrpD 3); a strictly higher percent is needed to replace the current pick, so ties keep
        // the earlier item, and a group whose percents are all 0 leaves its slot null.
        var currentResultRead = new SerializableGroupItem[this.groupItemData.totalItemCount];
        foreach (var anItem in this.poolItem)
        {
            float maxpercent = 0f;
            foreach (var anSubItem in anItem.Value)
            {
                if (anSubItem.percent > maxpercent)
                {
                    currentResultRead[(int)anSubItem.groupId] = anSubItem;
                    maxpercent = anSubItem.percent;
                }
            }
        }
        return currentResultRead;
    }
    /// <summary>
    /// 適応したぼた全部の配列だった吹き出しを、与えた数に変えるメソッド
    /// </summary>
    /// <param name="itemSet"> 適応したぼた全部の配列だった吹き出し </param>
    /// <returns></returns>
    private SerializableGroupItem[] SetContainer(SerializableGroupItem[] itemSet)
    {
        // Slot i takes the winner of group sectionFill[i]; sectionFill {GrpC, GrpA} gives [winner
        // of C, winner of A], and a group listed twice fills two slots.
        var returnResult = new SerializableGroupItem[this.groupItemData.sectionFill.Length];
        for (int i = 0; i < returnResult.Length; i++)
        {
            returnResult[i] = itemSet[(int)this.groupItemData.sectionFill[i]];
        }
        return returnResult;
    }
}
