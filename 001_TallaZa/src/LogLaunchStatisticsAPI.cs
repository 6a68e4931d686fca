/*
 * Posts launch-timing statistics from LaunchTimeReporter in a single request. Call builds a
 * dictionary nested under the API name, turns each entry into its own dictionary, adds the player
 * id only when a player is known, and sends the result with the DID token method rather than a
 * player id.
 */
using System.Collections.Generic;
using System.Linq;

using EVVEVEX;
using MiniJSON;


public class LogLaunchStatisticsAPI : APISingletonModel<LogLaunchStatisticsAPI>
{

	private const string API_NAME = "log_launch_statistics";

	private const string POST_KEY_LAUNCH_GUID = "launch_guid";
	private const string POST_KEY_SEQUENCE_TYPE = "sequence_type";
	private const string POST_KEY_LAUNCH_TYPE = "launch_type";
	private const string POST_KEY_PLAYER_ID = "player_id";
	private const string POST_KEY_OS = "os";
	private const string POST_KEY_DEVICE = "device";
	private const string POST_KEY_STATISTICS = "statistics";
	private const string POST_KEY_STATISTICS_CODE = "code";
	private const string POST_KEY_STATISTICS_TIME = "time";
	private const string POST_KEY_STATISTICS_SUCCEEDED = "suceeded";
	private const string POST_KEY_STATISTICS_NETWORK = "network";
	
	/// <summary>
	/// Returns a rejected promise, with no request made, when entries is empty. launch_type is 0
	/// for the first set-up after app start and 1 otherwise.
	/// </summary>
	public EVVEVEX.Promise.IPromise Call(string launchGuid,
	                                 bool isFirstTimeSetUpAfterAppStarted,
	                                 LaunchTimeReporter.SequenceType sequenceType,
	                                 Player player,
	                                 string os,
	                                 string device,
	                                 List<LaunchTimeReporter.Entry> entries)
	{
		if (entries.Count == 0)
		{
			return EVVEVEX.Promise.Promise.Reject("entries are empty.");
		}
		
		var post = new Dictionary<string, object>()
		{
			{ API_NAME, new Dictionary<string, object>()
				{	{ POST_KEY_LAUNCH_GUID, launchGuid},
					{ POST_KEY_SEQUENCE_TYPE, (int)sequenceType},
					{ POST_KEY_LAUNCH_TYPE, isFirstTimeSetUpAfterAppStarted ? 0 : 1},
                    { POST_KEY_OS, os},
					{ POST_KEY_DEVICE, device},
					{ POST_KEY_STATISTICS, entries.Select(x => x.ToDictionaryForAPIRequest()).ToList()}
				}
			}
		};
		// player_id is added only when a player is known, so for launches without one the field is
		// absent rather than null.
		if (player != null)
		{
			((Dictionary<string, object>)post[API_NAME]).Add(POST_KEY_PLAYER_ID, player.Id);
		}
		return CallByTypeAorB(API_NAME, APIUtil.SendTokenMethod.DID, Json.Serialize(post));
	}
}
