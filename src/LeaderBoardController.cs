using UnityEngine;
using System.Collections.Generic;
using System.Threading;
using Parse;

/// <summary>
/// Lists the Parse users by rank, highest first and numbered from 1: all of them, or only those
/// whose userid is in AppData.FriendList (the player's friends and the player).
/// </summary>
public class LeaderBoardController : MonoBehaviour
{
	public GameObject ScrollContent;

	public GameObject AudioManager;

	public GoogleAnalyticsV3 googleAnalytics;

	// Set by the query's continuation off the main thread; Update builds the rows from it.
	private List<UserItem> rankings;

	void Awake()
	{
		AppData.CallGoogleAnalyticsScreenLog(googleAnalytics);
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Screen", Application.loadedLevelName);
	}

	void Start()
	{
		LoadRankings(ParseUser.Query);
	}

	public void TopGlobal()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": " + AppData.GAITopGlobal);

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		LoadRankings(ParseUser.Query);
	}

	public void TopFriends()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": " + AppData.GAITopFriends);

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		LoadRankings(ParseUser.Query.WhereContainedIn("userid", AppData.FriendList));
	}

	public void BackButtonClick()
	{
		AppData.CallGoogleAnalyticsEventLog(googleAnalytics, Application.platform.ToString(), "Button", Application.loadedLevelName + ": " + AppData.GAIBackClick);

		AudioManager.GetComponent<AudioManager>().PlayButtonAudio();
		Application.LoadLevel("Menu");
	}

	/// <summary>
	/// Records the sign-in has made but not yet named and rated (and users without a Facebook id)
	/// get no row.
	/// </summary>
	void LoadRankings(ParseQuery<ParseUser> query)
	{
		query.OrderByDescending("rank").FindAsync().ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled)
			{
				Debug.Log("Leaderboard query failed");
				return;
			}
			List<UserItem> list = new List<UserItem>();
			foreach (ParseUser user in t.Result)
			{
				if (user.ContainsKey("name") && user.ContainsKey("rank") && user.ContainsKey("userid"))
				{
					list.Add(new UserItem { Name = user.Get<string>("name"), Rank = user.Get<int>("rank"), Order = list.Count + 1, UserId = user.Get<string>("userid") });
				}
			}
			rankings = list;
		});
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			BackButtonClick();
		}

		// Taken and cleared in one step, so a list that arrives meanwhile waits for the next frame.
		List<UserItem> list = Interlocked.Exchange(ref rankings, null);
		if (list != null)
		{
			// Remove previous rows
			foreach (Transform t in ScrollContent.transform)
			{
				if (t.gameObject.tag == "LeaderBoardItem")
					GameObject.Destroy(t.gameObject);
			}

			ScrollContent.GetComponent<ScrollableList>().FillTheLeaderboardScrollView(list);
		}
	}
}
