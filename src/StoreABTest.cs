/*
 * Pushes either the new or the old store view onto the navigation stack, chosen by the
 * NewStoreEnabled client property, which defaults to the old store.
 */
using UnityEngine;
using Syreza;

public class StoreABTest : MonoBehaviour
{
    public WBViewController oldStore;
    public WBViewController newStore;
    public void OpenStore()
    {
        if (Fenlera.Singleton<MasterCommanderBase>.Instance.ABTestManager.IsNewStoreEnabled())
            Open(newStore);
        else Open(oldStore);
    }
    void Open(WBViewController store)
    {
        WBNavigationManager.Instance.Push(store);
    }
}
