/*
 * Wraps the game's server calls as static helpers on QueueExecutor and keeps the signed-in
 * SessionUser in Persistence under one key. Init registers a listener that merges ReadStateRequest
 * replies into local progress, then starts the login chain. ExecuteLoginSteps picks
 * CleanPlayerLogin when the stored userId is 0 and picks Login otherwise. CleanPlayerLogin tries a
 * device login and falls back to terms of service plus auto-registration; both success paths end
 * in Login, which syncs the inventory. The other methods fill a request, queue it, and either
 * ignore the reply or pass a result, or null, to a callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorroVel;
using MagCenterTool;
using Syreza;
using Fenlera;

public class UserMethods : Methods 
{
	/// <summary>
	/// Persistence key for the current SessionUser. Player, ExecuteLoginSteps, CleanPlayerLogin,
	/// Login and AddNewProductToInventory all read or write this key.
	/// </summary>
	private const  string PersistencePlayer = "player";

	/// <summary>
	/// Reads the stored user afresh on every access. ExecuteLoginSteps treats a null result as
	/// meaning no user is stored yet.
	/// </summary>
	public static SessionUser Player {
		get {
			SessionUser user = Persistence.Get<SessionUser> (PersistencePlayer);
			return user;
		}
	}

	public static bool LoggedIn {
		get {
			// Counts as logged in only when the executor exists, has a nonzero user id and holds a
			// session. The stored Player is not consulted.
			return null != QueueExecutor && QueueExecutor.UserId != 0L && QueueExecutor.Session != null;
		}
	}

	public static void Init()
	{
		// Applies a ReadStateRequest reply in order: brain size, then each progress entry, then
		// each used-hint record. UserProperties is saved only when the reply carries a state; a
		// null reply or state leaves local data untouched.
		ResponseListener userStateResponseListener = delegate(Type request, Response iresponse) {
			UserStateResponse response = (UserStateResponse)iresponse;
			PlayerProgress progress = UserProperties.Instance.playerProgress;
			Debug.Log("UserMethods Init Response: " + response);
			if(response!= null && response.state != null)
			{
				MasterCommander.Instance.ProgressManagerMain.SoftUpdateBrainSize(response.state.brainSize);

				if(response.state.progress != null)
				{
					foreach (var p in response.state.progress) {
						MasterCommander.Instance.ProgressManagerMain.ParseServerProgress(p);
					}
				}

				if(response.state.usedHints != null)
				{
					foreach (ServerUsedHint hint in response.state.usedHints) {
						var hintsUsed = new UsedHint(hint.language, hint.pack, hint.levelInPack, hint.usedHints); 
						hintsUsed.language = hint.language;
						hintsUsed.pack = hint.pack;
						hintsUsed.level = hint.levelInPack;
						hintsUsed.usedHints = hint.usedHints;
						progress.SoftUpdateUsedHints(hintsUsed);
					}
				}

				UserProperties.Instance.Save();
			}
		};

		
		// UpdateState queues ReadStateRequest without a callback, so its result reaches local data
		// only through this listener. Registration happens before the login chain starts.
		QueueExecutor.ListenToRequests(userStateResponseListener, typeof(ReadStateRequest));
		
		ExecuteLoginSteps();
	}

	public static void UpdateState()
	{
		QueueExecutor.QueueRequest<UserStateResponse> (new ReadStateRequest ());
	}

	public static void ReportLevelCompleted(int rank, int pack, int level, string language, int brainSize)
	{
		UpdateUserProgessRequest request = new UpdateUserProgessRequest();
		request.brainSize = brainSize;
		request.language = language;
		request.chapter = rank;
		request.packInChapter = pack;
		request.level = level;
		
		QueueExecutor.QueueRequest<GeniusResponse> (request);
	}

	public static void ReportHintsUsed(int pack, int level, string language, string hintsUsed)
	{
		UpdateUsedHintsRequest request = new UpdateUsedHintsRequest();
		request.usedHints = new ServerUsedHint();
		request.usedHints.pack = pack;
		request.usedHints.levelInPack = level;
		request.usedHints.language = language;
		request.usedHints.usedHints = hintsUsed;
		
		QueueExecutor.QueueRequest<GeniusResponse> (request);
	}

	public static void GiveHints(int count, string reason, Action<bool> resultCallback = null)
	{
		// Hints are credited and saved locally before the server replies. On any error the same
		// count is subtracted and saved again. For example, a balance of 10 shows 15 after
		// GiveHints(5) and returns to 10 if the deposit fails, provided nothing else changed it
		// meanwhile.
		UserProperties.Instance.playerProgress.hints += count;
		UserProperties.Instance.Save ();

		QueueExecutor.QueueRequest<GeniusResponse> (new HintDepositRequest () {  hints = count, details = reason }, delegate(GeniusResponse response, Error error) 
		{
			bool success = error == null;
			if(!success)
			{
				UserProperties.Instance.playerProgress.hints -= count;
				UserProperties.Instance.Save ();
			}

			// resultCallback is optional and receives true only when the request came back without
			// an error.
			if(resultCallback != null)
				resultCallback(success);
		});
	}

	public static void UseHints(int count, int pack, int level, string language) 
	{
		// Only reports the withdrawal. The reply and any error are ignored, and the local hint
		// balance is not changed here.
		QueueExecutor.QueueRequest<GeniusResponse> (new HintWithdrawRequest () { hints = count, details = "hint", pack = pack, levelInPack = level, language = language }, delegate(GeniusResponse response, Error error) 
		                                            {
		} );
	}

	private static void ExecuteLoginSteps() {

        {
				var user = Persistence.Get<SessionUser>(PersistencePlayer);

				// A missing stored user is replaced by a new SessionUser and saved before its
				// userId is checked.
				if (null == user)
				{
					user = new SessionUser ();
					Persistence.Put (PersistencePlayer, user);
				}

				// If not logged in, log in
				if (user.userId == 0)
				{
					CleanPlayerLogin ();
				}
				else
				{
					Login ();
				}
        }

	}

	private static void CleanPlayerLogin() {
		
		// Initialize local data
		MasterCommander.Instance.OnFirstLogin ();
		
		// OnFirstLogin runs before any request is queued. The device id is attached to the new
		// user before the device login is sent.
		SessionUser deviceIdUser = AddPlayerDeviceId(new SessionUser());
		
		// Check if there exists any user for this device id
		QueueExecutor.QueueRequest<SessionUser> (new RequestDeviceLogin () {user = deviceIdUser, advertisingId = AppUtils.GetAdvertisingIdentifier()}, delegate(SessionUser fetchedDeviceUser, Error error) 
		                                         {
			if (error == null)
			{
				// A device login that returns no error replaces the stored user and continues into
				// a normal Login.
				Persistence.Put (PersistencePlayer, fetchedDeviceUser);
				Login();
			}
			else
			{
				// On any device-login error the terms dialog opens in the current localization
				// language. Auto-registration is then requested whatever the answer, with
				// acceptedTerms carrying it.
				Language language = MagCenter.Utils.GetLanguage (MasterCommander.Instance.Localization.language.value);
				
				MagCenter.TermsOfService.OpenForNewPlayer (language, delegate(bool accepted) {
					
					QueueExecutor.QueueRequest<SessionUser> (new RequestAutoRegister () {applicationSpecific = false, user = deviceIdUser, acceptedTerms = accepted}, delegate(SessionUser autoUser, Error error2) 
					                                         {
						if (error2 == null)
						{
							// Only a successful registration is stored, and Login(true) then also
							// triggers OnNewDeviceLogin. If registration fails, this flow stops
							// with no stored account.
							Persistence.Put (PersistencePlayer, autoUser);
							
							Login (true);
						}
					});
				});
			}
		});
		
	}

	static void Login(bool newDevice = false) {
		
		// The device id is written into a fresh copy from persistence, which the request below
		// sends.
		SessionUser player = AddPlayerDeviceId(Player);
		// Every error is logged. Only a ServerError whose message is exactly "unknown username"
		// resets the stored player to a new SessionUser and restarts ExecuteLoginSteps; any other
		// error still reaches the else branch below.
		QueueExecutor.QueueRequest<SessionUser> (new RequestLogin () {user = player, advertisingId = AppUtils.GetAdvertisingIdentifier()}, delegate(SessionUser fetchedDeviceUser, Error error) 
		                                         {
			if (error != null)
			{
				Debug.LogError("Login error " + error.Message);
			}
			
			// Session invalid
			if (error != null && error is ServerError && "unknown username".Equals(((ServerError)error).ServerMessage))
			{
				Persistence.Put (PersistencePlayer, new SessionUser());
				ExecuteLoginSteps();
			}
			else
			{
				// inventory, payer and applications are copied from the server's user only when
				// one was returned. The player is then written back under the same key in either
				// case.
				if(fetchedDeviceUser != null)
				{
					// Sync the AppStore inventory with the server inventory
					UserMethods.Player.inventory = fetchedDeviceUser.inventory;
					UserMethods.Player.payer = fetchedDeviceUser.payer;
                    UserMethods.Player.applications = fetchedDeviceUser.applications;
				}
				
				Persistence.Put (PersistencePlayer, UserMethods.Player);
				
				// newDevice is true only on the auto-registration path from CleanPlayerLogin.
				if(newDevice) {
					MasterCommander.Instance.OnNewDeviceLogin();
				}

			}
			
		});
	}

	public static void LevelStarted(int pack, int levelInPack, int hintsBalance, string language)
	{
		LevelStartEventRequest request = new LevelStartEventRequest();
		request.pack = pack;
		request.levelInPack = levelInPack;
		request.hintsBalance = hintsBalance;
		request.language = language;
		
		QueueExecutor.QueueRequest<GeniusResponse> (request);
	}

	public static void LevelCompleted(int pack, int levelInPack, int hintsBalance, string language, int hintsUsed, int duration)
	{
		LevelCompletedEventRequest request = new LevelCompletedEventRequest();
		request.pack = pack;
		request.levelInPack = levelInPack;
		request.hintsBalance = hintsBalance;
		request.language = language;
		request.hintsUsed = hintsUsed;
		request.duration = duration;
		
		QueueExecutor.QueueRequest<GeniusResponse> (request);
	}
		
	public delegate void GetSolvedCountsForPackRequestDelegate(int[] solvedCounts);

	public static void GetSolvedCountsForPack(int pack, int levelCount, string language, GetSolvedCountsForPackRequestDelegate responseDelegate)
	{
		// responseDelegate is called only on success with a non-null levelSolvedBy list. On an
		// error or a missing list it is never called, so callers get no signal of failure.
		QueueExecutor.QueueRequest<LevelSolvedByResponse> (new LevelSolvedByRequest() {pack = pack, numberOfLevels = levelCount, language = language }, delegate (LevelSolvedByResponse response, Error error) 
		{
			if(response != null && error == null)
			{
				if(response.levelSolvedBy != null)
					responseDelegate(response.levelSolvedBy.ToArray());
			} 
		} );
	}
	
	public delegate void CreatePuzzleRequestDelegate(string puzzleId);
	
	public static void CreatePuzzle(string name, string board, List<string> words, string size, string language, string creator, CreatePuzzleRequestDelegate responseDelegate)
	{
		CreatePuzzleRequest request = new CreatePuzzleRequest ()
		{
			puzzle = new Puzzle()
			{
				lang = language,
				board = board,
				words = words,
				size = size,
				name = name,
				creator = creator,
				created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")
			}
		};
		
		QueueExecutor.QueueRequest<CreatePuzzleResponse> (request, delegate (CreatePuzzleResponse response, Error error) 
		{
			// Success passes the returned puzzleId. Failure logs the error and passes null, so a
			// null id is the failure signal.
			if(error == null)
			{
				responseDelegate(response.puzzle.puzzleId);
			}
			else
			{
				Debug.Log("create puzzle request failed - "+error.Message);
				responseDelegate(null);
			}
		} );
	}
	
	public delegate void GetPuzzleRequestDelegate(Puzzle puzzle);
	
	public static void GetPuzzle(string puzzleId, GetPuzzleRequestDelegate responseDelegate)
	{
		GetPuzzleRequest request = new GetPuzzleRequest ()
		{
			puzzleId = puzzleId.ToUpper()
		};
		
		QueueExecutor.QueueRequest<GetPuzzleResponse> (request, delegate (GetPuzzleResponse response, Error error) 
		{
			if(error == null)
			{
				responseDelegate(response.puzzle);
			}
			else
			{
				Debug.Log("get puzzle request failed - "+error.Message);
				responseDelegate(null);
			}
		} );
	}
	
	public delegate void GetDailyBoardsDelegate(DailyBoardsResponse response);
	
	public static void GetDailyBoards(string language, GetDailyBoardsDelegate responseDelegate)
	{
		DailyBoardsRequest request = new DailyBoardsRequest()
		{
			language = language,
			clientTime = (long)(DateTime.Now - new DateTime(1970,1,1)).TotalMilliseconds
		};
		
		QueueExecutor.QueueRequest<DailyBoardsResponse> (request, delegate(DailyBoardsResponse response, Error error) 
		                                                 {
			// The whole response goes to the caller on success, and null goes to the caller on
			// failure.
			if(error == null)
			{
				responseDelegate(response);
			}
			else
			{
				Debug.Log("get daily boards failed - "+error.Message);
				responseDelegate(null);
			}
		} );
	}

	public static void GiveStamps(int count, int pack, int level, string language)
	{
		// Reports the stamps and ignores the reply. details is always "stamps", and no local
		// balance changes here.
		QueueExecutor.QueueRequest<GeniusResponse> (new StampDepositRequest () { language = language, pack = pack, levelInPack = level, stamps = count, details="stamps" }, delegate(GeniusResponse response, Error error) 
		                                            {
		} );
	}
	
	public static void ConvertStamps(int stamps, int hints, string language)
	{
		// Sends both the stamps spent and the hints gained. The reply is ignored, and no local
		// balance is changed.
		QueueExecutor.QueueRequest<GeniusResponse> (new StampConvertRequest () {language = language, hints = hints, stamps = stamps }, delegate(GeniusResponse response, Error error) 
		                                            {
		} );
	}

	private static SessionUser AddPlayerDeviceId(SessionUser user) {
		// Calls the static getAndroidId on a Java helper class through AndroidJavaClass, so it
		// needs the Android runtime; the using block disposes the class reference. The passed user
		// is changed in place and returned, which lets callers chain it.
		using(AndroidJavaClass generalUtils = new AndroidJavaClass("se.meldenix.wordgenius.util.GeneralUtils"))
		{
			user.deviceId = generalUtils.CallStatic<string> ("getAndroidId");
		}
		return user;
	}

	public static void AddNewProductToInventory(Item product) {
		SessionUser user = Player;
		
		// Create a inventory list if there is not one already
		if(user.inventory == null) {
			user.inventory = new List<Item>();
		}

		// Duplicates are matched by exact, case-sensitive name: if an item named "gold" is
		// present, another "gold" leaves the list unchanged, while "Gold" is added. The user is
		// saved in every case, including when the list was just created.
		bool foundDupl = false;
		foreach (Item currentItem in user.inventory) {
			if(currentItem.name == product.name) {
				foundDupl = true;
			}
		}
	
		if(!foundDupl) {
			user.inventory.Add(product);
		}

		Persistence.Put (PersistencePlayer, user);
	}
}
