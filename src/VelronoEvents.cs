/*
 * Sends each analytics event as its own request, a CSV row matching the header
 * ts,eventId,screen,element,value. For example, event 4 on screen "menu" at timestamp 1700 becomes
 * "1700,4,menu,," with empty element and value.
 */
using System;
using System.Collections.Generic;
using TorroVel;
using UnityEngine;

public class VelronoEvents : Methods
{
    public static void LogEvent(VelronoEventType eventId, string screen = "", string element = "", string eventValue = "")
    {
        long ts = Utils.GetEpochTimestamp();
        string eventData = Convert.ToString(ts) + "," + (int)eventId + "," + screen + "," + element + "," + eventValue;

        EventRequest request = new EventRequest();
        request.header = "ts,eventId,screen,element,value";
        request.events = new List<string>();
        request.events.Add(eventData);

        QueueExecutor.QueueRequest(request);
    }
}
