/*
 * The Log, LogError and LogWarning wrappers forward to the Unity console only in the editor or a
 * development build, while Dump logs with no such check.
 */
using UnityEngine;

public class MyDebugLog
{
	/// <summary>
	/// Default file name passed on by the one-argument Dump.
	/// </summary>
	private static string DumpFilePath = "MyLog.txt";
	
	private static bool isValid() {
		if (Application.isEditor)	{
			return true;
		}
		if ( Debug.isDebugBuild ) {
			return true;
		}
		return false;
	}
	/// <summary>
	/// Sends msg through Debug.Log, passing DumpFilePath as the file name.
	/// </summary>
	public static void Dump(string msg) {
		Dump(msg, DumpFilePath);
	}
	public static void Dump(string msg, string fileName) {
		Debug.Log( msg );
	}
	
	public static void DumpByte( byte[] bytes, string dumpFileName) {
	}
	
	public static void Log( object message ) {
		if ( isValid() == false ) {
			return;
		}
		Debug.Log( message );
	}
	
	public static void Log( object message, Object context ) {
		if ( isValid() == false ) {
			return;
		}
		Debug.Log( message, context );
	}
	
	/// <summary>
	/// Goes to Debug.LogWarning, the same as LogWarning.
	/// </summary>
	public static void LogError( object message ) {
		if ( isValid() == false ) {
			return;
		}
		Debug.LogWarning( message );
	}
	
	public static void LogError( object message, Object context ) {
		if ( isValid() == false ) {
			return;
		}
		Debug.LogWarning( message, context );
	}
	
	public static void LogWarning( object message ) {
		if ( isValid() == false ) {
			return;
		}
		Debug.LogWarning( message );
	}
	
	public static void LogWarning( object message, Object context ) {
		if ( isValid() == false ) {
			return;
		}
		Debug.LogWarning( message, context );
	}
}
