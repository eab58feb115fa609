/*
 * Declares the request and response shapes exchanged with the game server. Each request class is
 * bound to a server path by its API attribute, and its public properties are the fields sent.
 * State-changing and event requests are marked persisted=true, while the lookup requests are
 * marked persisted=false. Responses are read with Newtonsoft.Json, and list fields go through the
 * SingleOrArrayConverter types named in their JsonConverter attributes. UserMethods builds most of
 * these requests and consumes their replies.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TorroVel;
using System.Linq;
using UnityEngine;

//---------------------------------------------------------------------
// Read Requests
//---------------------------------------------------------------------

[API("game/genius/state2", description = "Read users state. I.e. which pack/level he is on. (for a language) as well as used hints on various levels.")]
public class ReadStateRequest : Request<UserStateResponse> { }

//---------------------------------------------------------------------
// Write Requests
//---------------------------------------------------------------------

[API("game/genius/progress2", description="Update which pack/level the user is on.", persisted=true)]
public class UpdateUserProgessRequest : Request<GeniusResponse>
{
	/// <summary>
	/// UserMethods.ReportLevelCompleted fills these fields: its rank argument becomes chapter and
	/// its pack argument becomes packInChapter.
	/// </summary>
	public int brainSize { get; set; }
	public string language { get; set; }
	public int chapter { get; set; }
	public int packInChapter { get; set; }
	public int level { get; set; }
}

[API("game/syreza/updateState", description="Update the whole server state.", persisted=true)]
public class UpdateUserStateRequest : Request<GeniusResponse>
{
	/// <summary>
	/// Sends a whole ServerState, the same shape that ReadStateRequest returns inside
	/// UserStateResponse.
	/// </summary>
	public ServerState userState { get; set; }
}

[API("game/genius/hints", description="Update how many hints user has used on a level.", persisted=true)]
public class UpdateUsedHintsRequest : Request<GeniusResponse>
{
	/// <summary>
	/// Holds one level's record. UserMethods.ReportHintsUsed sends one per call and passes its
	/// hintsUsed string through unchanged.
	/// </summary>
	public ServerUsedHint usedHints { get; set; }
}

[API("game/genius/weekly", description="Update the progress of the weekly challanges.", persisted=true)]
public class UpdateUserWeeklyProgessRequest : Request<GeniusResponse>
{
	/// <summary>
	/// Carries a single WeeklyProgress entry: a language, a week number and the current level
	/// within that week.
	/// </summary>
	public WeeklyProgress weekly { get; set; }
}

[API("game/genius/hintsWithdraw", description="Called to indicate that a hint has been used.", persisted=true)]
public class HintWithdrawRequest : Request<GeniusResponse>
{
	/// <summary>
	/// hints is the number withdrawn. UserMethods.UseHints always sets details to "hint" and passes
	/// pack, level and language straight through.
	/// </summary>
	public int hints { get; set; }
	public string details { get; set; }
	public int pack { get; set; }
	public int levelInPack { get; set; }
	public string language { get; set; }
}

[API("game/genius/hintsDeposit", description="Called to give away some hints.", persisted=true)]
public class HintDepositRequest : Request<GeniusResponse>
{
	//a list of everything that we want to track hint deposits of

	public int hints { get; set; }
	/// <summary>
	/// UserMethods.GiveHints copies its reason argument into details. The static strings below are
	/// the reason values kept with this request.
	/// </summary>
	public string details { get; set; }


	 public static string INIT = "init";
	 public static string PACK_COMPLETE = "pack";
	 public static string TWITTER_SHARE = "twitter";
	 public static string FACEBOOK_SHARE = "facebook";
	 public static string RATE_APP = "rate";
	 public static string CROSS_PROMO_COMPLETE = "crossPromotion";
	 public static string SHAKE_IN_ANGER = "shake";
	 public static string EXTRA_PACK = "extraPack";
	 public static string SPINNERWIN = "spinnerWin";
	 public static string ENERGYFULL = "energyFull";
	 public static string FROM_NOTIFICATION = "fromNotification";
	 public static string EXTRA_START_HINTS = "ExtraStartHints";
	 public static string REBRAND_HINTS = "rebrand_hints";
	 public static string FREE_PACK = "free_pack";
	 public static string DISCOUNTED_PACK = "discounted_pack";
	 public static string TEST="test";
	 public static string CAMPAIGN_REWARD = "campaignReward";
}

[API("game/genius/stampsDeposit", description="Called to give away some stamps.", persisted=true)]
public class StampDepositRequest : Request<GeniusResponse>
{
	/// <summary>
	/// UserMethods.GiveStamps fills these fields and always sends details as "stamps".
	/// </summary>
	public string language { get; set; }
	public int pack { get; set; }
	public int levelInPack { get; set; }
	public int stamps { get; set; }
	public string details { get; set; }
}

[API("game/genius/stampsConvert", description="Called to convert stamps to hints.", persisted=true)]
public class StampConvertRequest : Request<GeniusResponse>
{
	/// <summary>
	/// Carries both the stamps spent and the hints gained in one call, filled by
	/// UserMethods.ConvertStamps.
	/// </summary>
	public string language { get; set; }
	public int stamps { get; set; }
	public int hints { get; set; }
}

[API("game/genius/events", description="Register gui events. [GuiStartup, GuiShown, GuiInteraction, GuiLeft, GuiError]", persisted=true)]
public class EventRequest : Request<GeniusResponse>
{
	public string header { get; set; }
	public List<string> events { get; set; }
}

[API("game/genius/levelStarted", description="pack, level, hintsBalance", persisted=true)]
public class LevelStartEventRequest : Request<GeniusResponse>
{
	/// <summary>
	/// UserMethods.LevelStarted fills this request field by field.
	/// </summary>
	public int pack { get; set; }
	public int levelInPack { get; set; }
	public int hintsBalance { get; set; }
	public string language { get; set; }
}

[API("game/genius/levelCompleted", description="pack, level, hintsUsed, hintsBalance", persisted=true)]
public class LevelCompletedEventRequest : Request<GeniusResponse>
{
	/// <summary>
	/// UserMethods.LevelCompleted fills this request and passes hintsUsed and duration through
	/// unchanged.
	/// </summary>
	public int pack { get; set; }
	public int levelInPack { get; set; }
	public int hintsUsed { get; set; }
	public int hintsBalance { get; set; }
	public string language { get; set; }
	public int duration { get; set; }
}

[API("game/genius/levelSolvedBy", description="Get solved by for all levels in 'pack'", persisted=false)]
public class LevelSolvedByRequest : Request<LevelSolvedByResponse>
{
	public string language { get; set; }
	public int pack { get; set; }
	/// <summary>
	/// numberOfLevels carries the caller's levelCount. UserMethods.GetSolvedCountsForPack hands the
	/// returned levelSolvedBy list back as an int array.
	/// </summary>
	public int numberOfLevels { get; set; }
}

[API("game/genius/createPuzzle", description="Create a new puzzle", persisted=false)]
public class CreatePuzzleRequest : Request<CreatePuzzleResponse>
{
	/// <summary>
	/// UserMethods.CreatePuzzle builds this puzzle without puzzleId or createdByUserId. The id
	/// comes back in CreatePuzzleResponse.
	/// </summary>
	public Puzzle puzzle { get; set; }
}

[API("game/genius/getPuzzle", description="Get a puzzle", persisted=false)]
public class GetPuzzleRequest : Request<GetPuzzleResponse>
{
	/// <summary>
	/// UserMethods.GetPuzzle upper-cases the id before storing it here.
	/// </summary>
	public string puzzleId { get; set; }
}

[API("game/genius/getDailyBoards", description="Get daily boards", persisted=false)]
public class DailyBoardsRequest : Request<DailyBoardsResponse>
{
	public string language { get; set; }
	/// <summary>
	/// Milliseconds since the Unix epoch, computed by UserMethods.GetDailyBoards from the local
	/// clock, DateTime.Now.
	/// </summary>
	public long clientTime { get; set; }
}

[API("sharethelove/createLink", description = "", persisted = false)]
public class CreateShareLinkRequest : Request<ShareTheLoveResponse>
{
}
//---------------------------------------------------------------------
// Responses
//---------------------------------------------------------------------

public class ServerProgressSingleOrArrayConverter : SingleOrArrayConverter<ServerProgress> {}
/// <summary>
/// Closed subclasses of SingleOrArrayConverter, so each list type below can name its converter in a
/// JsonConverter attribute. Puzzle and DailyBoard use the generic form directly for their string
/// lists.
/// </summary>
public class ServerWeeklySingleOrArrayConverter : SingleOrArrayConverter<WeeklyProgress> {}
public class ServerUsedHintSingleOrArrayConverter : SingleOrArrayConverter<ServerUsedHint> {}
public class IntegerSingleOrArrayConverter : SingleOrArrayConverter<int> {}
public class DailyBoardSingleOrArrayConverter : SingleOrArrayConverter<DailyBoard> {}

/// <summary>
/// This is the reply to ReadStateRequest. The listener in UserMethods.Init applies it and ignores a
/// null state.
/// </summary>
public class UserStateResponse : Response
{
	public ServerState state { get; set; }
	public long serverTime { get; set; }
}

public class ServerState
{
	public int brainSize { get; set; }

	/// <summary>
	/// Each entry names a language and is handed in turn to
	/// ProgressManagerMain.ParseServerProgress.
	/// </summary>
	[JsonConverter(typeof(ServerProgressSingleOrArrayConverter))]
	public List<ServerProgress> progress { get; set; }
	
	/// <summary>
	/// Each entry becomes a UsedHint that is merged locally through
	/// PlayerProgress.SoftUpdateUsedHints.
	/// </summary>
	[JsonConverter(typeof(ServerUsedHintSingleOrArrayConverter))]
	public List<ServerUsedHint> usedHints { get; set; }
}

public class ServerProgress
{
	public string language { get; set; }
	public int currentChapter { get; set; }

	[JsonConverter(typeof(IntegerSingleOrArrayConverter))]
	public List<int> currentLevelByPack { get; set; }
}

public class GeniusResponse : Response
{
	private string status { get; set; }
	public long serverTime { get; set; }
}

public class WeeklyProgress
{
	public string language { get; set; }
	public int week { get; set; }
	public int currentLevelInWeek { get; set; }
}

public class ServerUsedHint
{
	public int pack { get; set; }
	public int levelInPack { get; set; }
	public string usedHints { get; set; }
	/// <summary>
	/// language is a public field rather than a property. Newtonsoft.Json handles public fields by
	/// default, so it is sent and read like the others.
	/// </summary>
	public string language;
}

public class LevelSolvedByResponse : Response
{
	public string status { get; set; }
	public string language { get; set; }
	public int pack { get; set; }
	
	[JsonConverter(typeof(IntegerSingleOrArrayConverter))]
	public List<int> levelSolvedBy { get; set; }
}

/// <summary>
/// puzzle carries the puzzleId that the server returns and that UserMethods.CreatePuzzle reports
/// back.
/// </summary>
public class CreatePuzzleResponse : GeniusResponse {
	public Puzzle puzzle { get; set; }
}

public class GetPuzzleResponse : GeniusResponse {
	public Puzzle puzzle { get; set; }
}

/// <summary>
/// Shared by the create and get calls. UserMethods.CreatePuzzle writes created as a local timestamp
/// in yyyy-MM-dd HH:mm:ss form.
/// </summary>
public class Puzzle {
	public long createdByUserId { get; set; }
	public string lang { get; set; }
	public string puzzleId { get; set; }
	public string board { get; set; }
	[JsonConverter(typeof(SingleOrArrayConverter<string>))]
	public List<string> words { get; set; }
	public string size { get; set; }
	public string name { get; set; }
	public string creator { get; set; }
	public string created { get; set; }
	
	/// <summary>
	/// Builds a one-line debug description with words joined by commas, so words [CAT, DOG] give
	/// words='CAT,DOG'. created and words must be non-null, since both are dereferenced.
	/// </summary>
	public override string ToString ()
	{
		return "[puzzleId='"+puzzleId+"' name='"+name+"' creator='"+creator+"' created='"+created.ToString()+"' lang='"+lang+"' size='"+size+"' board='"+board+"' words='"+string.Join(",", words.ToArray())+"']";
	}
}

/// <summary>
/// GetDailyBoards passes this whole object to its caller, or null in its place when the request
/// fails.
/// </summary>
public class DailyBoardsResponse : GeniusResponse {
	public string language { get; set; }
	public int day { get; set; }
	[JsonConverter(typeof(DailyBoardSingleOrArrayConverter))]
	public List<DailyBoard> boards { get; set; }
	[JsonConverter(typeof(IntegerSingleOrArrayConverter))]
	public List<int> hintsGivenByStamps { get; set; }
	[JsonConverter(typeof(IntegerSingleOrArrayConverter))]
	public List<int> stampsGivenByLevel { get; set; }
}

public class DailyBoard {
	public string board { get; set; }
	[JsonConverter(typeof(SingleOrArrayConverter<string>))]
	public List<string> words { get; set; }
}

public class ShareTheLoveResponse : Response
{
	public string link { get; set; }
}
