/*
 * Base class that gives the static helper classes short access to the Spitfire singleton's
 * persistence store and request queue, fetched again on each use.
 */
using TorroVel;
using Fenlera;

public class Methods
{
    protected static IPersistence Persistence
    {
        get
        {
            return Singleton<Spitfire>.Instance.Persistence;
        }
    }

    protected static QueueExecutor QueueExecutor
    {
        get
        {
            return Singleton<Spitfire>.Instance.QueueExecutor;
        }
    }
}
