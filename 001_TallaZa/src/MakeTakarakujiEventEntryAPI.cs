/*
 * Requests an entry into a takarakuji event, sending only the event's id, and returns the promise
 * for the server's response.
 */
using System;
using MiniJSON;
public class MakeTakarakujiEventEntryAPI : APISingletonModel<MakeTakarakujiEventEntryAPI>
{
	public const string API_NAME = "make_takarakuji_event_entry";

    public const string INPUT_KEY_DATA_TAKARAKUJI_EVENT_ID = "takarakuji_event_id";
    
    //Output
    public const string OUTPUT_KEY_TAKARAKUJI_EVENT_ENTRY_ID = "takarakuji_event_entry_id";


    public EVVEVEX.Promise.IPromise<LSAPIResponse> Call(TakarakujiEvent @event)
	{
		// Null is rejected with ArgumentNullException before any request is built.
		if (@event == null)
		{
			throw new ArgumentNullException("event");
		}
		
		var post = new SerializableDictionary<string, object>()
		{
			{ API_NAME,    
				new SerializableDictionary<string, object>(){
					{ INPUT_KEY_DATA_TAKARAKUJI_EVENT_ID, @event.Id },
				}
			}
		};
		return CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.PlayerID, Json.Serialize(post));
	}
}
