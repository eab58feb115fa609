/*
 * Sets up the client's server layer. Awake picks the API URL, builds the file persistence and the
 * request queue, and tags requests with version, locale, platform and user agent. Start
 * initialises the API wrappers, registers the login listener and restores a saved user ID. When a
 * login response arrives, OnLogin stores the session, replays persisted requests and starts the
 * commerce and settings refresh, while Update pumps the queue every frame.
 */
using System;
using TorroVel;
using Spitfire;
using Fenlera;
using UnityEngine;

public class SpitfireGameObject : Singleton<SpitfireGameObject>
{
	public bool production;

	public QueueExecutor QueueExecutor { get; private set; }
	public IPersistence Persistence { get; private set; }
	private string apiUrl;
	private static byte[] sharedKey = Encryption.StringToByteArray ("0000000000000000000000000000000000000000000000000000000000000000");

	public int applicationId = 7;

    private void Start()
    {
		UserMethods.Init ();

		Commerce.Init ();

		Common.Init ();

		this.QueueExecutor.ListenToRequests(this.OnLogin, typeof(RequestLogin));

		User savedUser = this.Persistence.Get<User> ("player", null);
		if (savedUser != null) {
			this.QueueExecutor.UserId = savedUser.userId;
		}
    }

	private void SetAPIURL() {

		// A disabled server connection leaves the URL empty and overrides the production flag.
		if (DevelopmentTestManager.Instance.DisableServerConnection()) {
			this.apiUrl = string.Empty;
		} else 

		if (this.production) {
			this.apiUrl = "https://api.gameserver.example/api/";
			Debug.Log("---- VELRONO PRODUCTION -----------------------");

		} else {
			this.apiUrl = "https://staging.gameserver.example/api/";
		}
	}

	private void OnLogin(Type request, Response response)
	{
		SessionUser userSession = (SessionUser) response;

		this.QueueExecutor.UserId = userSession.userId;
		this.QueueExecutor.Session = userSession.session;

		// The user ID and session are stored before persisted requests are replayed and before the
		// wrappers below queue their own requests.
		this.QueueExecutor.QueuePersistedRequests ();

		Commerce.InitOnLogin ();

		Common.InitOnLogin ();

		this.QueueExecutor.QueueRequest (new ReadStateRequest ());
	}

	private void Update()
	{
		this.QueueExecutor.Update();
	}

	void Awake()
	{
		Debug.Log("Spitfire initiating...");
		this.SetAPIURL();

		// Awake runs before any Start, so Persistence and QueueExecutor exist by the time Start
		// here or in other objects uses them.
		Persistence = new FilePersistence (Application.persistentDataPath + "/spitfire/", sharedKey);
		this.QueueExecutor = new QueueExecutor (this.apiUrl, this.applicationId, this.Persistence, new UnityHttpExecutor(), sharedKey);

		this.QueueExecutor.Version = AppUtils.GetVersion ();
		this.QueueExecutor.Locale = AppUtils.GetPhoneLocale ();

		// Chooses the platform and user-agent prefix by install source; any other install is
		// reported as android.
		if (AppUtils.IsInstalledFromAmazon()) {
			this.QueueExecutor.Platform = "amazon";
			this.QueueExecutor.UserAgent = "Amazon/WordBrainThemes/" + this.QueueExecutor.Version;
		} else {
			this.QueueExecutor.Platform = "android";
			this.QueueExecutor.UserAgent = "Android/WordBrainThemes/" + this.QueueExecutor.Version;
		}
	}

	public bool IsWordBrain {
		get {
			return this.applicationId == 7;
		}
	}

}
