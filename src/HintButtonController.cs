/*
 * Sets the left offset of this object's RectTransform according to whether coins are enabled. The
 * offset is applied again at start, on enable and after each completed settings request.
 */
using UnityEngine;
using TorroVel;
using Fenlera;

public class HintButtonController : MonoBehaviour {

    void Start()
    {
        updateState();

        Singleton<Spitfire>.Instance.QueueExecutor.ListenToRequests(
        delegate (System.Type request, Response response)
        {
            updateState();
        },
        typeof(RequestSettings));

    }

    void OnEnable()
    {
        updateState();
    }

    void updateState()
    {
        // With the flag false, the else branch runs and sets the left edge to 230.
        bool coinsEnabled = false;

        RectTransform rectTransform = (RectTransform)this.gameObject.transform;

        if (coinsEnabled)
        {
            // Only offsetMin.x changes; the bottom offset keeps its current value.
            rectTransform.offsetMin = new Vector2(435,rectTransform.offsetMin.y);
        }
        else
        {
            rectTransform.offsetMin = new Vector2(230,rectTransform.offsetMin.y);
        }

    }
	
}
