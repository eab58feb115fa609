// Stand-in helper for the outside services (billing, ads): runs their callbacks on the engine's later frames.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StubServices
{
    internal static class Deferred
    {
        private static readonly List<(int frame, Action action)> queue = new List<(int, Action)>();

        /// <summary>Raised by Player.Reset, after the queue is cleared, so each service can drop its state.</summary>
        internal static event Action Reset;

        static Deferred()
        {
            Player.FrameUpdate += Tick;
            Player.FrameReset += () => { queue.Clear(); Reset?.Invoke(); };
        }

        /// <summary>Runs the action in the FrameUpdate of the frame that comes `frames` frames from now.</summary>
        internal static void Run(int frames, Action action)
        {
            queue.Add((Player.FrameCount + Math.Max(1, frames), action));
        }

        private static void Tick(float dt)
        {
            foreach (var item in queue.ToArray())
            {
                if (item.frame > Player.FrameCount || !queue.Remove(item)) continue;
                try { item.action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
