/*
 * Stores the Harapeko and eaten counts given to SetDialog, and on OK forwards both to a newly
 * created LSHarapekoEatDialog, so SetDialog must run before the button is pressed.
 */
using System.Collections;

public class LSHarapekoExchangeInfomationDialog : SE9UIDialog
{
    public PlayerHarapekoModelData PlayerHarapeko { get; set; }
    private int[] eatenCounts;

    protected override IEnumerator OnShow()
    {
        yield return StartCoroutine(base.OnShow());
    }

    public void SetDialog(PlayerHarapekoModelData harapekoModelData, int[] eatenCounts)
    {
        PlayerHarapeko = harapekoModelData;
        this.eatenCounts = eatenCounts;
    }

    void Ok_Click()
    {
        LSHarapekoEatDialog eatDialog = SE9UIManager.CreateWindow<LSHarapekoEatDialog>(string.Empty, true);
        eatDialog.SetPlayerHarapeko(PlayerHarapeko);
        eatDialog.SetEatenCount(eatenCounts);
        SE9UIManager.ShowWindow(eatDialog, false, true);
    }

    public override void Close()
    {
        base.Close();
    }
}
