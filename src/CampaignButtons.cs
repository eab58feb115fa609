/*
 * Holds a serialized RectTransform reference but does no work at runtime.
 */
using UnityEngine;

public class CampaignButtons : MonoBehaviour
{
    [SerializeField] RectTransform topTransform;

    void Start()
    {
    }
}
