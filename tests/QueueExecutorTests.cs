/*
 * Drives a QueueExecutor against a GameServer started for each test, calling Update until a
 * callback fires. NewQueue builds every queue over a FilePersistence in the same DataPath folder
 * with the same key, so queues made in one test share stored requests. That sharing lets one queue
 * persist a failed request and a later queue send it. Register copies the registered userId onto a
 * queue before it gets further requests. Callbacks and listeners are seen only after Update runs,
 * not when QueueRequest returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TorroVel;
using Xunit;

/// <summary>
/// The client library's request queue against the game-server stand-in on 127.0.0.1, named by its
/// address (not the GAME_SERVER_URL setting, which would also redirect the unanswered address below).
/// </summary>
public class QueueExecutorTests : GameTest
{
    private readonly byte[] key = Encryption.StringToByteArray("00112233");

    private QueueExecutor NewQueue(string url)
    {
        // Each queue in a test uses this folder and key, so a queue built later reads what an
        // earlier one persisted.
        var persistence = new FilePersistence(Path.Combine(DataPath, "spitfire"), key);
        return new QueueExecutor(url, 7, persistence, new UnityHttpExecutor(), key);
    }

    private static void Pump(QueueExecutor queue, Func<bool> done)
    {
        // Calls Update at most 50 times and stops as soon as done returns true. It does not fail
        // by itself if done never turns true, so the assertions after it catch a request that got
        // no answer. Passing () => false runs all 50 updates.
        for (int i = 0; i < 50 && !done(); i++) queue.Update();
    }

    private static SessionUser Register(QueueExecutor queue)
    {
        SessionUser user = null;
        // The error argument is ignored here, so a failed registration leaves user null and
        // reading its userId below throws.
        queue.QueueRequest(new RequestAutoRegister { user = new SessionUser { deviceId = "device-1" }, acceptedTerms = true }, (u, e) => user = u);
        Pump(queue, () => user != null);
        // The queue is given the registered id before any further request is queued.
        queue.UserId = user.userId;
        return user;
    }

    [Fact]
    public void AnswerReachesCallbackAndListenersOnUpdate()
    {
        GameServer server = Server = GameServer.Start();
        QueueExecutor queue = NewQueue(server.Url);
        Register(queue);
        GetMultipleBalancesResponse answer = null;
        var heard = new List<Type>();
        // The listener covers RequestGetMultipleBalances only, and it is added after registration,
        // so heard must end with exactly one entry.
        queue.ListenToRequests((type, response) => heard.Add(type), typeof(RequestGetMultipleBalances));
        queue.QueueRequest(new RequestGetMultipleBalances { currencies = new List<int> { 7 } }, (r, e) => answer = r);

        // Nothing is delivered until Update runs.
        Assert.Null(answer);
        Pump(queue, () => answer != null);

        Assert.Equal(GameServer.StartHints, answer.wallet.Find(w => w.currency == 7).amount);
        Assert.Equal(new[] { typeof(RequestGetMultipleBalances) }, heard);
    }

    [Fact]
    public void ErrorAnswerReachesCallbackAsError()
    {
        GameServer server = Server = GameServer.Start();
        QueueExecutor queue = NewQueue(server.Url);
        Error error = null;
        SessionUser answer = null;
        bool heard = false;
        queue.ListenToRequests((type, response) => heard = true, typeof(RequestLogin));
        // No user with this id was registered on this server, so the login is refused. The
        // server's 404 must reach the callback as Error.Code with a null user, and the listener
        // must stay silent.
        queue.QueueRequest(new RequestLogin { user = new SessionUser { userId = 424242 } }, (u, e) => { answer = u; error = e; });
        Pump(queue, () => error != null);

        Assert.Equal(404, error.Code);
        Assert.Null(answer);
        Assert.False(heard);
    }

    [Fact]
    public void PersistedRequestWithoutAnswerIsSentAgainAfterRestart()
    {
        GameServer server = Server = GameServer.Start();
        QueueExecutor first = NewQueue(server.Url);
        SessionUser user = Register(first);
        // This queue shares the same store but points at an address where no server answers, so
        // the deposit cannot be sent.
        QueueExecutor offline = NewQueue("http://127.0.0.1:9/api/");
        offline.UserId = user.userId;
        Error error = null;
        offline.QueueRequest(new HintDepositRequest { hints = 5, details = "test" }, (r, e) => error = e);
        Pump(offline, () => error != null);
        // Code 0 is what the callback gets when no server answered, unlike the 404 of a refusal.
        Assert.Equal(0, error.Code);

        // A fresh queue on the working server, with the same store, reads the deposit the offline
        // queue persisted.
        QueueExecutor restarted = NewQueue(server.Url);
        restarted.UserId = user.userId;
        int sent = 0;
        restarted.ListenToRequests((type, response) => sent++, typeof(HintDepositRequest));
        restarted.QueuePersistedRequests();
        Pump(restarted, () => sent > 0);
        // A second call, followed by all 50 updates, checks that a request already sent is not
        // queued again, so sent must stay 1.
        restarted.QueuePersistedRequests();
        Pump(restarted, () => false);
        Assert.Equal(1, sent);

        GetMultipleBalancesResponse balance = null;
        restarted.QueueRequest(new RequestGetMultipleBalances { currencies = new List<int> { 7 } }, (r, e) => balance = r);
        Pump(restarted, () => balance != null);
        // StartHints + 5 shows that the server applied the replayed deposit exactly once.
        Assert.Equal(GameServer.StartHints + 5, balance.wallet.Find(w => w.currency == 7).amount);
    }
}
