/*
 * Central singleton that owns the app's managers, starts up services and reacts to pause and
 * resume. Most manager properties add their component to this GameObject on first access, and
 * Awake creates several of them eagerly after recording the installation version. Start hooks
 * force-upgrade handling to the request queue and checks the server's minimal version on each
 * settings response. It then rewards the user two seconds after the first frame. On resume it
 * repeats the reward, refreshes server data at most every 30 seconds while logged in and tracks an
 * app start; on pause it stores the last played date.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

namespace Syreza
{
	public class MasterCommanderBase : Fenlera.Singleton<MasterCommanderBase>
	{
		#region private Variables
		private Fenlera.ApplicationStatistics applicationStatistics;
		private ABTestManager abTestManager;
		private Localization localization;
		private CrossPromoManager crossPromoManager;
		private HintsManager hintsManager;
		private ProgressManager progressManager;
		private StoreProductsManager storeProductsManager;
		private LocalNotificationController localNotificationController;
		private WB2IAPManager iapManager;

		//It is used as an iclinuation that there were no any progress related to the current installation(so the version in the key is the very first of the app installation).
		private string installationVersionKey = "installationVersion";

		/// <summary>
		/// Set when the object is created, so a resume within 30 seconds of startup skips the
		/// server refresh.
		/// </summary>
		private System.DateTime lastRequestsOnAppResumed = System.DateTime.Now;
		#endregion

		#region Public Variables
		public Fenlera.ApplicationStatistics ApplicationStatistics
		{
			get
			{
				if (applicationStatistics == null)
				{
					// This lazy pattern is shared by the manager properties: a missing component
					// is added to this GameObject on first use, so callers need no setup.
					applicationStatistics = this.gameObject.AddComponent <Fenlera.ApplicationStatistics>();
				}
				return applicationStatistics;
			}
		}

		public ABTestManager ABTestManager
		{
			get
			{
				if (abTestManager == null)
				{
					abTestManager = this.gameObject.AddComponent<ABTestManager>();
				}
				return abTestManager;
			}
		}

		public Localization Localization
		{
			get
			{
				if (localization == null)
				{
					// Localization is a plain object, not a component, so it is created with new.
					localization = new Localization();
				}
				return localization;
			}
		}

		public LevelManager LevelManagerMain
		{
			get
			{
				// Not cached: each read goes through DataHolder's main data, so it follows
				// whichever DataContainer is current.
				return DataHolder.Instance.GetMainData().GetLevelManager();
			}
		}

		public CrossPromoManager CrossPromoManager
		{
			get
			{
				if (crossPromoManager == null)
				{
					// Unlike the others this uses GetComponent, so it stays null unless a
					// CrossPromoManager is already attached.
					crossPromoManager = GetComponent<CrossPromoManager>();
				}
				return crossPromoManager;
			}
		}

		public HintsManager HintsManager
		{
			get
			{
				if (hintsManager == null)
				{
					hintsManager = this.gameObject.AddComponent <HintsManager>();
				}
				return hintsManager;
			}
		}

		public ProgressManager ProgressManagerMain
		{
			get
			{
				return DataHolder.Instance.GetMainData().GetProgressManager();
			}
		}

		public StoreProductsManager StoreProductsManager
		{
			get
			{
				if (storeProductsManager == null)
				{
					storeProductsManager = this.gameObject.AddComponent<StoreProductsManager>();
				}
				return storeProductsManager;
			}
		}

		public LocalNotificationController LocalNotificationController
		{
			get
			{
				if (localNotificationController == null)
				{
					localNotificationController = this.gameObject.AddComponent<LocalNotificationController>();
				}
				return localNotificationController;
			}
		}

		public WB2IAPManager IAPManager
		{
			get
			{
				if (iapManager == null) 
				{
					iapManager = this.gameObject.AddComponent<WB2IAPManager>();
				}
				return iapManager;
			}
		}

		public DataContainer DataContainerMain
		{
			get
			{
				return DataHolder.Instance.GetMainData();
			}
		}
		#endregion

		#region Public Functions
		protected virtual void Awake()
		{
			Debug.Log("Master commander initiating...");
			Application.targetFrameRate = 60;
			Input.multiTouchEnabled = false;

			// Runs first so the installation version is stored before any other startup work.
			SaveInstallationVersion();

			if (this.abTestManager == null)
			{
				this.abTestManager = this.gameObject.AddComponent<ABTestManager>();
			}

			if (localization == null)
			{
				localization = new Localization();
			}

			if (this.applicationStatistics == null)
			{
				applicationStatistics = this.gameObject.AddComponent <Fenlera.ApplicationStatistics>();
			}

			if (this.crossPromoManager == null)
			{
				this.crossPromoManager = GetComponent<CrossPromoManager>();
			}
		}

		protected virtual IEnumerator Start()
		{
			Debug.Log("Advertising ID: " + AppUtils.GetAdvertisingIdentifier());

			Fenlera.Singleton<Spitfire>.Instance.QueueExecutor.ForceUpgradeReceivedEvent += OnForceUpgrade;

			MagCenterTool.MagCenter.Init(Fenlera.Singleton<Spitfire>.Instance.QueueExecutor);

			Fenlera.Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(delegate(System.Type request, TorroVel.Response response)
			{
				// Example: MinimalVersion "1.5" against app "1.4.2" compares positive and forces
				// an upgrade; the default "0.0" is never greater than a parseable version, so it
				// does not trigger. System.Version throws on strings such as "1.2-beta".
				string minVersionString = Common.GetClientProperty("MinimalVersion", "0.0");
				string appVersionString = AppUtils.GetVersion();
				System.Version minVersion = new System.Version(minVersionString);
				System.Version appVersion = new System.Version(appVersionString);

				int comp = minVersion.CompareTo(appVersion);
				if (comp > 0)
				{
					this.OnForceUpgrade();
				}
			}, typeof(TorroVel.RequestSettings));
				
			// Scales the drag threshold with screen height at 9 pixels per 1000: a 1920-pixel
			// screen gives 17 after truncation.
			EventSystem.current.pixelDragThreshold = (int)(9f * Screen.height / 1000f);

			// Waits one frame before starting the reward coroutine.
			yield return null;

			this.StartCoroutine(TryRewardUser(2f));
		}

		public static bool IsAmazon()
		{
			return BuildEnvironment.Get_AndroidPlatform() == BuildEnvironment.AndroidPlatform.Amazon;
		}

		private IEnumerator TryRewardUser(float delay)
		{
			// Realtime wait, so the two-second delay holds even when Time.timeScale is zero.
			yield return new WaitForSecondsRealtime(delay);
			DataHolder.Instance.RewardUser();
			Fenlera.Singleton<Notifier>.Instance.TryShowGiveHintPopup();
		}


		private void SaveInstallationVersion()
		{
			// The "0.0.0" default marks a first run; only then is the current version written, so
			// later updates keep the original installation version.
			string storedVersion=PlayerPrefs.GetString(this.installationVersionKey, "0.0.0");
			if (storedVersion=="0.0.0")
			{
				string currentVersion=AppUtils.GetVersion();
				PlayerPrefs.SetString(this.installationVersionKey, currentVersion);
			}
		}

		public string GetInstallationVersion()
		{
			// Returns "0.0.0" when nothing has been stored yet.
			return PlayerPrefs.GetString(this.installationVersionKey, "0.0.0");
		}
		#endregion

		#region Private and protected functions

		void OnApplicationPause(bool pauseStatus)
		{
			// Resume branch; every resume retries the reward after two seconds.
			if (pauseStatus == false)
			{
				
				this.StartCoroutine(TryRewardUser(2f));

				if (UserMethods.LoggedIn )
				{
					System.TimeSpan timeDistanceThreshold = new System.TimeSpan(0, 0, 30);
					// The server refresh is throttled to once per 30 seconds; resumes inside that
					// window only check remote notifications.
					if ((System.DateTime.Now - this.lastRequestsOnAppResumed) > timeDistanceThreshold)
					{
						Common.ReadClientSettings();
						Commerce.RequestProducts();
						Commerce.UpdateAvailableHints();

						this.lastRequestsOnAppResumed = System.DateTime.Now;
					}
					else
					{
						ShareTheLoveManager.CheckRemoteNotifications();
					}
				}

				// Counted on every resume, logged in or not.
				Tracker.TrackAppStart();
			}
			else
			{
				// Pausing stores the time so GetLastPlayedDate can read it back.
				this.SaveLastPlayedDate();
			}
		}

		void OnForceUpgrade()
		{
			Debug.Log("_________________________ FORCE UPGRADE! _________________________ !!!!!");
			Fenlera.Singleton<Notifier>.Instance.ShowForceUpgrade();
		}

		public void OnFirstLogin()
		{
			Fenlera.Singleton<MasterCommanderBase>.Instance.LocalNotificationController.RegisterForNotifications();
		}

		public void OnNewDeviceLogin()
		{				
			// Extra start hints are granted only when the next settings response arrives and the
			// amount is positive; the listener stays registered but ignores later responses.
			bool answered = false;
			Fenlera.Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(delegate(System.Type request, TorroVel.Response response)
			{
				if (answered)
				{
					return;
				}
				answered = true;
				int extraHints = Common.GetClientProperty<int>("ExtraStartHintsAmount", 0);

				if (extraHints > 0)
				{
					UserMethods.GiveHints(extraHints, HintDepositRequest.EXTRA_START_HINTS, delegate(bool success)
					{
						Debug.Log(">>>>>>>>> GIVE EXTRA START HINTS SUCESS: " + success);
					});
				}
			}, typeof(TorroVel.RequestSettings));

			// Runs immediately, without waiting for the settings response.
			StoreIntroManager.SetNewDevice();
		}

		void SaveLastPlayedDate()
		{
			// Stored as the decimal text of DateTime.ToBinary, which GetLastPlayedDate parses with
			// Convert.ToInt64 and turns back with FromBinary.
			PlayerPrefs.SetString("lastPlayedDate", DateTime.Now.ToBinary().ToString());
		}

		public DateTime? GetLastPlayedDate()
		{
			// Returns null when no date has been saved yet, e.g. before the first pause.
			if(!PlayerPrefs.GetString("lastPlayedDate", string.Empty).Equals(string.Empty))
			{
				long dateBinary = Convert.ToInt64(PlayerPrefs.GetString("lastPlayedDate"));
				DateTime result = DateTime.FromBinary(dateBinary);

				return result;
			}

			return null;
		}

		#endregion
	}
}
