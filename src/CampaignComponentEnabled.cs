/*
 * Marker entry: if one exists for a key, that key's UI object stays active.
 */
using System;

[Serializable]
public class CampaignComponentEnabled : CampaignComponent
{
}
