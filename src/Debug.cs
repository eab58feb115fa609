/*
 * Forwards messages, warnings, errors and exceptions, with or without a context object, to Unity's
 * console, but only while BuildEnvironment.Get_DebugEnabled returns true; otherwise each call does
 * nothing. The class sits in the global namespace, so an unqualified Debug.Log in a file that
 * imports UnityEngine finds this wrapper first.
 */
using System;
using Syreza;
using UnityEngine;
using Object = UnityEngine.Object;

public class Debug {
	public Debug() {
	}
	
	public static void Log(object message) {
		if(IsDevelopment()) {
			UnityEngine.Debug.Log(message);
		}
	}
	
	public static void Log(object message, Object context) {
		if(IsDevelopment()) {
			UnityEngine.Debug.Log(message, context);
		}
	}
	
	public static void LogWarning(object message) {
		if(IsDevelopment()) {
			UnityEngine.Debug.LogWarning(message);
		}
	}
	
	public static void LogWarning(object message, Object context) {
		if(IsDevelopment()) {
			UnityEngine.Debug.LogWarning(message, context);
		}
	}
	
	public static void LogError(object message) {
		if(IsDevelopment()) {
			UnityEngine.Debug.LogError(message);
		}
	}
	
	public static void LogError(object message, Object context) {
		if(IsDevelopment()) {
			UnityEngine.Debug.LogError(message, context);
		}
	}
	
	public static void LogException(Exception exception) {
		if(IsDevelopment()) {
			UnityEngine.Debug.LogException(exception);
		}
	}
	
	public static void LogException(Exception exception, Object context) {
		if(IsDevelopment()) {
			UnityEngine.Debug.LogException(exception, context);
		}
	}
	
	/// <summary>
	/// The flag is read again on every call, so logging follows the setting's current value.
	/// </summary>
	private static bool IsDevelopment() {
		return BuildEnvironment.Get_DebugEnabled();
	}
}
