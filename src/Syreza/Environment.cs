/*
 * Loads a single Environment asset named "Environment" from Resources on first access and caches
 * it. GetParameterValue returns the value of the first parameter whose environment equals the
 * asset's own type and whose key matches, or null when none does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Syreza
{
	public class Environment : ScriptableObject
	{
		[SerializeField]
		public EnvironmentType type;

		[SerializeField]
		public List<EnvironmentParameter> parameters;

		private static Environment _Instance;
		public static Environment Instance
		{
			get
			{
				// When the load finds nothing, the cache stays null and the load is retried on the
				// next access.
				if (_Instance == null)
				{
					_Instance = (Environment)Resources.Load("Environment");
				}
				return _Instance;
			}
		}

		public static string GetParameterValue(string key)
		{
			Environment instance = Environment.Instance;
			foreach (EnvironmentParameter current in instance.parameters)
			{
				// A key can appear once per environment type; only entries for the current type
				// are used.
				if ((current.environment == instance.type) && (current.key == key))
				{
					return current.value;
				}
			}
			return null;
		}

		public static EnvironmentType CurrentEnvironmentType
		{
			get
			{
				return Environment.Instance.type;
			}
		}
	}

	[Serializable]
	public class EnvironmentParameter
	{
		[SerializeField]
		public EnvironmentType environment;
		[SerializeField]
		public string key;
		[SerializeField]
		public string value;
	}
}
