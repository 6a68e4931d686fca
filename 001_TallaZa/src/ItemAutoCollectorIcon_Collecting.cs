/*
 * Shows the seconds left until the current collection's DoneDatetime, measured from
 * LSDateTime.JapanNow, and starts the counting label.
 */
using TallaZa.Data;
using System;

public class ItemAutoCollectorIcon_Collecting : ItemAutoCollectorIcon {

    public SE9CountingLabel uiTimeToCollectionDone;

    protected override void UpdateContents()
    {
        TimeSpan timeToDone = this.itemAutoCollector.GetCurrentCollection().DoneDatetime - LSDateTime.JapanNow;

        // Rounds to whole seconds, so 89.6 shows 90; an overdue collection gives a negative value.
        this.uiTimeToCollectionDone.Value = (int)Math.Round(timeToDone.TotalSeconds);
        this.uiTimeToCollectionDone.StartCount();
    }
}
