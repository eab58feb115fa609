/*
 * Sets up networking for the game. Awake picks the server address, then builds the file
 * persistence and the request queue that the static helpers reach through Methods. Start runs the
 * helpers' Init and listens for login replies. Each login reply sets the user id and session on
 * the queue, replays persisted requests, refreshes commerce and settings data, and asks for the
 * user state. Update pumps the queue every frame.
 */
using UnityEngine;
using Syreza;
using Fenlera;
using System;
using TorroVel;

public class Spitfire : Fenlera.Singleton<Spitfire>
{
    public bool production;
    private string apiUrl;
    public int applicationId;

    private static byte[] sharedKey = Encryption.StringToByteArray("SHARED_KEY_HEX_PLACEHOLDER");

    public QueueExecutor QueueExecutor { get; private set; }
    public IPersistence Persistence { get; private set; }

    private void Start()
    {
        UserMethods.Init();
        Commerce.Init();
        Common.Init();

        // Registers OnLogin for replies to RequestLogin.
        QueueExecutor.ListenToRequests(OnLogin, new Type[] { typeof(RequestLogin) });

        // Restores the user id of the last persisted player on the queue before any new login.
        User user = Persistence.Get<User>("player", null);
        QueueExecutor.UserId = user.userId;
    }

    private void SetAPIURL()
    {
        // When the server connection is disabled for testing, the address is left empty; otherwise
        // the production flag picks one of two endpoints.
        if( Singleton<DevelopmentTestManager>.Instance.DisableServerConnection() )
        {
            apiUrl = string.Empty;
        }
        else if (production)
        {
            apiUrl = "https://game-server.example/api/";
            Debug.Log("---- VELRONO PRODUCTION -----------------------");
        }
        else
        {
            apiUrl = "https://game-staging.example/api/";
        }
    }

    private void OnLogin(Type request, Response response)
    {
        SessionUser user = (SessionUser)response;
        // Session and id are set before persisted requests are replayed, so the replayed requests
        // go out under the new session.
        QueueExecutor.UserId = user.userId;
        QueueExecutor.Session = user.session;
        QueueExecutor.QueuePersistedRequests();

        Commerce.InitOnLogin();
        Common.InitOnLogin();

        QueueExecutor.QueueRequest(new ReadStateRequest());
    }

    void Update()
    {
        QueueExecutor.Update();
    }

    private void Awake()
    {
        Debug.Log("Spitfire initiating...");

        // The address is chosen first because the queue constructor receives it.
        SetAPIURL();
        Persistence = new FilePersistence(Application.persistentDataPath + "/spitfire/", sharedKey);
        QueueExecutor = new QueueExecutor(apiUrl, applicationId, Persistence, new UnityHttpExecutor(), sharedKey);
        QueueExecutor.Version = AppUtils.GetVersion();
        QueueExecutor.Locale = AppUtils.GetPhoneLocale();

        // Only Amazon and Google builds set a platform and user agent here; other builds leave
        // them unset.
        switch ( BuildEnvironment.Get_AndroidPlatform() ) 
        {
            case BuildEnvironment.AndroidPlatform.Amazon:
                QueueExecutor.Platform = "amazon";
                QueueExecutor.UserAgent = "Amazon/WordBrain2/" + QueueExecutor.Version;
                break;
            case BuildEnvironment.AndroidPlatform.Google:
                QueueExecutor.Platform = "android";
                QueueExecutor.UserAgent = "Android/WordBrain2/" + QueueExecutor.Version;
                break;
            default:
                break;
        }
    }
}
