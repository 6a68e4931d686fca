/*
 * Returns the UUID stored on the street's OtherStatus and creates and saves a new one when none is
 * stored. GetUuid reads the stored value through LSGameManager.GameContext and calls
 * GenerateUuidAndSave only when that value is null or empty; that method writes the new value back
 * and saves the context.
 */
using System;

public class UuidManager {
    public UuidManager () {
    }
    
    public string GetUuid() {
        string uuid = null;
        
        #region get UUID from DB
        TallaZa.Data.GameContext context = LSGameManager.GameContext;
        OtherStatus otherStatus = null;
        if (context != null && context.Street != null) {
            otherStatus = context.Street.OtherStatus;
        }
        if (otherStatus != null) {
            uuid = otherStatus.Uuid;
        }
        #endregion get UUID from DB
        
        
        if (string.IsNullOrEmpty(uuid)) {
            //生成uuid
            uuid = GenerateUuidAndSave();
        }
        
        return uuid;
    }

    string GenerateUuidAndSave()
    {
        string uuid = null;

        // Joins a fresh GUID, a date-time string and the first four characters of a random file
        // name with hyphens. If no street or OtherStatus exists, the value is returned but not
        // saved, so the next call produces a different one.
        uuid = Guid.NewGuid().ToString() + "-"
                      + APIUtil.GetDateTimeString() + "-"
                      + System.IO.Path.GetRandomFileName().Substring(0, 4);

        
        #region save UUID by status DTO
        TallaZa.Data.GameContext context = LSGameManager.GameContext;
        OtherStatus otherStatus = null;
        if (context != null && context.Street != null) {
            otherStatus = context.Street.OtherStatus;
        }
        if (otherStatus != null)
        {
            otherStatus.Uuid = uuid;
            LSGameManager.GameContext.SaveChanges(true);
        }
        #endregion save UUID by status DTO
        
        return uuid;
    }
}
