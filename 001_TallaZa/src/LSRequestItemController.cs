/*
 * Gates item requests to friends with a two-hour cooldown measured from the last request time
 * stored in the street status, and sends requests through the request item API. A single lazily
 * created instance serves all callers. On success the activity is recorded and the timestamp is
 * refreshed using the same Japan-time clock that the cooldown checks use.
 */
using System;

public class LSRequestItemController {
  private static LSRequestItemController instance;
  public int REQUIRED_INTERVAL_HOURS = 2;

  private LSRequestItemController() { }

  public static LSRequestItemController Instance {
    get {
      if(instance == null) {
        instance = new LSRequestItemController();
      }
      return instance;
    }
  }

  public delegate void Callback(bool isSucceeded);

  public bool CanRequestItem {
    get {
      var lastRequestedAt = LSGameManager.GameContext.Street.OtherStatus.LastRequestDatetime;
      // DateTime.MinValue marks that no request has been made yet.
      if (lastRequestedAt == DateTime.MinValue) {
        return true;
      } else {
        return (LSDateTime.JapanNow - lastRequestedAt).TotalHours >= REQUIRED_INTERVAL_HOURS;
      }
    }
  }

  public DateTime EnablingNextRequestAt {
    get {
      var lastRequestedAt = LSGameManager.GameContext.Street.OtherStatus.LastRequestDatetime;
      if (lastRequestedAt == DateTime.MinValue) {
        return DateTime.MinValue;
      } else {
        if ((LSDateTime.JapanNow - lastRequestedAt).TotalHours >= REQUIRED_INTERVAL_HOURS) {
          return DateTime.MinValue;
        } else {
          // Example: a request made 1.5 hours ago gives 1.5 < 2, so this returns the last request
          // time plus 2 hours, half an hour from now; once requests are allowed again, MinValue is
          // returned instead.
          return lastRequestedAt.AddHours(REQUIRED_INTERVAL_HOURS);
        }
      }
    }
  }

  public void RequestItemsToFriends(int playerId, Item item, int quantity, Callback callback) {
    var manager = APISingletonModel<RequestItemAPI>.Instance;
    manager.RequestItemsToFriends(playerId, item.Id, 1, resp => {
      if (resp.IsSucceeded) {
        LSGameManager.GameContext.Street.PlayerActivities.RequestMaterialToFriend(playerId, item.Id, 1);
        LSGameManager.GameContext.Street.OtherStatus.LastRequestDatetime = LSDateTime.JapanNow;
      }
      callback(resp.IsSucceeded);
    });
  }
}
