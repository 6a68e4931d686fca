/*
 * Test behavior that starts the post looper's queue cycle with a 3-second interval. It then sends
 * the same test post data every second, forever.
 */
using UnityEngine;
using System.Collections;

public class TestLSAPIPostLooper : MonoBehaviour {

	IEnumerator Start()
    {
        WWWForm form = new WWWForm();
        form.AddField("key", "value");

        LSAPIPostDataInformation postData = new LSAPIPostDataInformation();
        postData.DataJson = @"{""hote"":""fuga""}";
        postData.TokenMethod = APIUtil.SendTokenMethod.DID;
        postData.ApiName = "testtest";

        StartCoroutine(LSAPIPostLooper.Instance.CyclicQueuePosting(3f));
        while (true) {
            SE9ServerAccess.Instance.SendDataTypeC<LSAPIPostDataInformation>(postData, LSAPIPostLooper.Instance);
            yield return new WaitForSeconds(1f);
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
