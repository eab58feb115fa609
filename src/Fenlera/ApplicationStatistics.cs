/*
 * Stores the local time of the first launch in PlayerPrefs once, on the first Awake that finds no
 * saved value, and reads it back through FirstLaunchDate.
 */
using System;
using UnityEngine;

namespace Fenlera {
    /// <summary>Facts about the installation kept in PlayerPrefs: the date of the first launch.</summary>
    public class ApplicationStatistics : MonoBehaviour
    {
        private const string FirstLaunchDateKey = "firstLaunchDate";

        void Awake()
        {
            if (!PlayerPrefs.HasKey(FirstLaunchDateKey))
            {
                PlayerPrefs.SetString(FirstLaunchDateKey, DateTime.Now.ToBinary().ToString());
                PlayerPrefs.Save();
            }
        }

        public DateTime FirstLaunchDate
        {
            // With no stored value this returns the current time, so the date reads as now until
            // Awake has saved it.
            get { return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(FirstLaunchDateKey, DateTime.Now.ToBinary().ToString()))); }
        }
    }
}
