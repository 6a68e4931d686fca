/*
 * Fetches the gacha series list from the API, keeps it for other code to read, and lets only one
 * request run at a time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LSGachaSeriesManager : SE9Singleton<LSGachaSeriesManager>
{
    private bool nowApiCall = false;
    public List<GachaSeries> gachaSeriesList;

    public LSGachaSeriesManager()
    {
    }

    public void GetGachaSeriesInfo(Action<bool> onFinish)
    {
        // A call made while a request is in flight returns at once, and its onFinish is never
        // called.
        if (this.nowApiCall)
        {
            return;
        }

        this.nowApiCall = true;

        APISingletonModel<GetGachaSeriesApi>.Instance.GetGachaSeries(
            (LSAPIResponse, _gachaSeriesList) =>
            {
                gachaSeriesList = _gachaSeriesList;

                this.nowApiCall = false;
                onFinish(LSAPIResponse.IsSucceeded);
            }
        );
    }
}
