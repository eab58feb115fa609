/*
 * Campaign settings read with Newtonsoft.Json; ImpressionDelays goes through a custom converter
 * into a list of ints.
 */
using System.Collections.Generic;
using TorroVel;
using Newtonsoft.Json;
using UnityEngine;

public class CampaignConfig
{
    public string ActionURL { get; set; }

    public int FreeHints { get; set; }

    [JsonConverter(typeof(SingleOrArrayConverter<int>))]
    public List<int> ImpressionDelays { get; set; }

    public string StatsKey { get; set; }
}
