/*
 * Wraps Google Play Games sign-in, achievements and one leaderboard behind Unity's Social API.
 * Authenticate activates the Play Games platform and signs in, and on success opens the
 * leaderboard view. The reporting methods check Authenticated first and skip (or log) otherwise.
 * Unlocks are sent at once, while increments are summed locally and only sent when
 * FlushAchievements runs while signed in.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms.GameCenter;
public class GoogleGameCenter : MonoBehaviour {
  /// <summary>
  /// Achievement IDs already reported as unlocked in this run, so UnlockAchievement sends each ID
  /// at most once; kept in memory only.
  /// </summary>
  Dictionary<string, bool> mUnlockedAchievements = new Dictionary<string, bool>();
  /// <summary>
  /// Steps summed per achievement ID until FlushAchievements; e.g. increments of 2 then 3 for one
  /// ID leave 5 pending.
  /// </summary>
  Dictionary<string, int> mPendingIncrements = new Dictionary<string, int>();
  bool mAuthenticating = false;
  /// <summary>
  /// Best score sent this run; PostToLeaderboard only sends scores strictly above it.
  /// </summary>
  int mHighestPostedScore = 0;
  bool mSaving = false;
	private static GoogleGameCenter _instance = new GoogleGameCenter();
	public static GoogleGameCenter Inst {
		get {
			return _instance;
		}
	}
  Texture2D mScreenImage;


  public void UnlockAchievement(string achId) {
    if(Authenticated && !mUnlockedAchievements.ContainsKey(achId))
		{
			// Reports full progress with an empty callback, so the ID is marked unlocked below
			// whatever the result.
			Social.ReportProgress(achId, 100, (bool success) => {});//No progress
			mUnlockedAchievements[achId] = true;
			
    }
  }
  
  /// <summary>
  /// Only records steps, signed in or not; nothing reaches the service until FlushAchievements.
  /// </summary>
  public void IncrementAchievement(string achId, int steps ) {
    if (mPendingIncrements.ContainsKey(achId)) {
      steps = steps + mPendingIncrements[achId];
    } 
    
    mPendingIncrements[achId] = steps;
  }
  
  public void FlushAchievements() {
		if (Authenticated) {
			// Sends one increment per ID carrying its summed steps; results are ignored.
			foreach(string key in mPendingIncrements.Keys) {
				PlayGamesPlatform pg = (PlayGamesPlatform)Social.Active;
				pg.IncrementAchievement(key, mPendingIncrements[key], (bool success) => {});				
			}
	
			// Clearing happens only inside the signed-in branch, so pending steps survive a flush
			// attempted while signed out.
			mPendingIncrements.Clear();
    
		}
	}
  
  public void Authenticate() {
		// mAuthenticating blocks a second call while the first sign-in callback is still
		// outstanding.
		if (Authenticated || mAuthenticating) {
			Debug.LogWarning("Ignoring repeated call to Authenticate().");
			return;
		}
    
  	// Enable this only when debugging
    PlayGamesPlatform.DebugLogEnabled = true;
		// Sets the default client configuration.
		PlayGamesClientConfiguration config =
        new PlayGamesClientConfiguration.Builder().Build();

		// Sets the default client and enables debugging.
    PlayGamesPlatform.InitializeInstance(config);
    PlayGamesPlatform.Activate();
    ((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI("LEADERBOARD_ID_PLACEHOLDER");

    // Authenticate
    mAuthenticating = true;
    // The callback clears mAuthenticating on success and failure alike, so Authenticate can be
    // retried after a failed sign-in.
    Social.localUser.Authenticate((bool success) => {
      mAuthenticating = false;
      if (success) {
        Debug.Log("Login successful!");
        ShowLeaderboardUI();
      } else {
        Debug.LogWarning("Failed to sign in with Google Play Games.");
      }
    });
  }

  public bool Authenticating {
    get { return mAuthenticating; }
  }

  /// <summary>
  /// Reads the active social platform's user, so it reflects Play Games only once Authenticate has
  /// activated it.
  /// </summary>
  public bool Authenticated {
    get { return Social.Active.localUser.authenticated; }
  } // Authenticated

  public void SignOut() {
    ((PlayGamesPlatform)Social.Active).SignOut();
  }

  
  public void ShowLeaderboardUI() {
    string[] userIds;
    // Scores load asynchronously; the callback only logs each score's fields, collects the user
    // IDs and then loads and logs those users' names.
    PlayGamesPlatform.Instance.LoadScores("LEADERBOARD_ID_PLACEHOLDER", (IScore[] data) => {
      int count = 0;
      foreach (IScore sc in data)
      {
        Debug.Log(sc.date);
        Debug.Log(sc.formattedValue);
        Debug.Log(sc.leaderboardID);
        Debug.Log(sc.rank);
        Debug.Log(sc.userID);
        Debug.Log(sc.value);
        count++;
      }

      // Second pass fills an array sized by the count from the first pass.
      userIds = new string[count];
      count = 0;
      foreach (IScore sc in data)
      {
        userIds[count] = sc.userID;
        count++;
      }

      foreach (string id in userIds)
      {
        Debug.Log(id);
      }

      PlayGamesPlatform.Instance.LoadUsers(userIds, (IUserProfile[] profiles) =>
      {
        foreach (IUserProfile u in profiles)
        {
          Debug.Log(u.userName);
        }
      });
    });

    // Runs right after the load starts, without waiting for its callback.
    Social.ShowLeaderboardUI();
  } // ShowLeaderboardUI

  public void ShowAchievementsUI() {
  			if(Authenticated)
					Social.ShowAchievementsUI();
  } // ShowAchievementsUI

  public void PostToLeaderboard(int score) {
    // Example: with 120 already posted, 100 is skipped with a warning while 150 is sent and
    // becomes the new best, whatever the callback reports.
    if (Authenticated && (score > mHighestPostedScore)) {
			Social.ReportScore(score, "LEADERBOARD_ID_PLACEHOLDER", (bool success) => {});
    
		mHighestPostedScore = score;
    } else {
    	Debug.LogWarning("Not reporting score, auth = " + Authenticated + " " + score + " <= " + mHighestPostedScore);
    
		}
  } // PostToLeaderboard

} // GameCenter
