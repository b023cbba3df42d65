/*
 * Signs a player in with Facebook, then with Parse, and shows status text in an input field.
 * FacebookLogin initializes the SDK if needed and logs in, after which ParseRegister exchanges the
 * Facebook user id and token for a Parse user, and a successful sign-in requests the profile name.
 * Callbacks and task continuations only write the static messageText and set refresh, and Update
 * copies "Log: " plus that text into the field. The other public methods read or write fields on
 * the current Parse user.
 */
using UnityEngine;
using System.Collections;
using System.Threading.Tasks;
using Parse;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using Facebook;

public class FBController : MonoBehaviour {

	[SerializeField]
	public GameObject field;
	private InputField message;
	private static string messageText = string.Empty;

	private string messageShow
	{
		get
		{
			return "Log: " + messageText;
		}
	}

	private static bool refresh;

	void Start()
	{
		// field must carry an InputField, or message stays null and Update throws once refresh is
		// set.
		message = field.GetComponent<InputField>();
	}

	public void FacebookLogin()
	{
		if (!FB.IsInitialized)
		{
			// Init calls onInitComplete when ready, so both branches end in the same method.
			FB.Init(onInitComplete, null, null);
		}

		else 
		{
			onInitComplete();
		}
	}

	void onInitComplete()
	{
		if (!FB.IsInitialized)
			return;
		
		if (!FB.IsLoggedIn)
		{
			FB.Login ("", onLoginComplete);
		} 
		else 
		{
			// Already logged in, so the dialog is skipped; onLoginComplete reads only
			// FB.IsLoggedIn, so a null result is fine.
			onLoginComplete (null);		
		}
	}

	void onLoginComplete(FBResult result)
	{
		if (FB.IsLoggedIn) 
		{
			ParseRegister();
		} 
		else 
		{
			OnFail("Unknown error. Check your internet connection.");
		}	
	}

	public void ParseRegister()
	{
		ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt).ContinueWith(t =>
			{
				if (t.IsFaulted || t.IsCanceled)
				{
					// A fault reports twice, and the exception message overwrites the generic text
					// shown.
					ParseUser.LogOut();
					OnFail("Unknown error. Try again later.");
					if (t.IsFaulted)
						OnFail(t.Exception.InnerExceptions[0].Message);
				} 
				else
				{
					OnSuccessfulSingup();
				}
			});	
	}

    private static Action<Task> bc;

	void OnSuccessfulSingup()
	{
		Debug.Log("User is logged in");
		messageText = "User is logged in";

		// The name from OnApiResult replaces the logged-in text.
		FB.API("me?fields=id,name",HttpMethod.GET,OnApiResult, null);
		refresh = true;
	}

	void OnApiResult(FBResult result)
	{
		// A reply that is not a JSON object yields null and shows "no result".
		var dictionary = (Facebook.MiniJSON.Json.Deserialize(result.Text) as IDictionary);

		if (dictionary != null && dictionary["name"] != null)
		{
			messageText = dictionary["name"].ToString();
		}

		else
		{
			messageText = "no result";
		}
		refresh = true;
	}

	void OnFail(string error)
	{
		Debug.Log(error);
		messageText = error;
		refresh = true;
	}

	public void UpdateScore(int score)
	{
		if (ParseUser.CurrentUser != null)
		{
			ParseUser.CurrentUser["rank"] = score;
			// The save is not awaited, so the text below appears before the save succeeds or
			// fails.
			ParseUser.CurrentUser.SaveAsync();
			messageText = "Score updated";
		}

		else
		{
			Debug.Log("Login First");
			messageText = "Login first";
		}
		refresh = true;
	}

	public void UpdateName(string name)
	{
		if (ParseUser.CurrentUser != null)
		{
			ParseUser.CurrentUser["name"] = name;
			ParseUser.CurrentUser.SaveAsync();
			messageText = "Name updated";
		}

		else
		{
			Debug.Log("Login First");
			messageText = "Login first";
		}
		refresh = true;
	}

	public void UpdateData()
	{
		if (ParseUser.CurrentUser != null)
		{
			FB.API("me?fields=id,name",HttpMethod.GET,OnApiResult, null);
		}
		else
		{
			messageText = "Login first";
		}

		refresh = true;
	}

	public void Logout()
	{
		ParseUser.LogOut();
	}

	// Update is called once per frame
	void Update () {
		if (refresh)
			message.text = messageShow;
		// Cleared every frame, so several changes in one frame show only the last text.
		refresh = false;
	}

	public void LoginTest()
	{
		var user = ParseUser.LogInAsync("Admin", "<password>");
	}

	public void SaveUserInfo(string username, string userid)
	{
		ParseUser.CurrentUser["name"] = username;
		ParseUser.CurrentUser["userid"] = userid;
		ParseUser.CurrentUser.SaveAsync();
	}

	public void GetUserInfo()
	{
		print(ParseUser.CurrentUser.Get<string>("name"));
		print(ParseUser.CurrentUser.Get<string>("userid"));
	}

	public void PutData()
	{
		ParseObject obj = new ParseObject("Shit");
		obj["Value"] = "199";

		// Only failure is reported; success leaves the text unchanged.
		obj.SaveAsync().ContinueWith (t => {
			if(t.IsCanceled || t.IsFaulted)
			{
				OnFail("Unknown error. Try again later.");
			}
		});
	}

	public void GetData()
	{
		ParseQuery<ParseObject> query = ParseObject.GetQuery ("Shit");

	}
}
