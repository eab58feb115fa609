/*
 * Logs an analytics event as one comma-separated row (timestamp, numeric event ID, screen,
 * element, value) under a matching header and queues it as its own request; the values are joined
 * as given, with no escaping.
 */
using Fenlera;
using TorroVel;
using System.Collections.Generic;
using System;
using Random = Fenlera.DataStructures.Random;
using System.Security.Cryptography;

namespace Spitfire
{

	public class VelronoEvents : Methods
	{
		public VelronoEvents ()
		{
		}

		public static void LogEvent(Event eventId, string screen = "", string element = "", string value = "")
		{
			long ts = Encryption.GetEpochTimestamp();
			string row = Convert.ToString(ts) + "," + (int)eventId + ","+ screen + "," + element + "," + value;
			EventRequest req = new EventRequest();
			req.header = "ts,eventId,screen,element,value";
			req.events = new List<String>();
			req.events.Add(row);
			QueueExecutor.QueueRequest(req);
		}
	}

}
