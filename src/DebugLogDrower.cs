/// <summary>
/// デバッグログを表示する
/// </summary>
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DebugLogDrower: MonoBehaviour{
	/// <summary>
	/// Lines waiting to be drawn on screen. The Log methods enqueue into it under a lock, and OnGUI
	/// reads it under the same lock.
	/// </summary>
	static Queue debug_log = new Queue();

	/// <summary>
	/// Starts true, so isValid passes until an instance's Awake replaces it with
	/// Application.isEditor.
	/// </summary>
	static bool isEditor = true;
	/// <summary>
	/// Controls both whether the Log methods queue lines and whether OnGUI draws them; while it is
	/// false, nothing is queued or drawn.
	/// </summary>
	public static bool isDraw = false;

	void Awake() {
		isEditor= Application.isEditor;
	}
	
	/// <summary>
	/// True in the editor or in a development build, and decides whether messages are forwarded to
	/// the Unity console.
	/// </summary>
	static bool isValid() {
		if (isEditor) {
			return true;
		}
		if (Debug.isDebugBuild) {
			return true;
		}
		return false;
	}

	// OnGUI
	public void OnGUI(){
		if( isDraw ){
			// The box is inset by 32 pixels on each side, so a 720-pixel-high screen gives a
			// 656-pixel-high box.
			Rect rect = new Rect( 32,32,Screen.width-64,Screen.height-64 );
			
			GUIStyle style = GUI.skin.GetStyle("Box");

			style.alignment = TextAnchor.UpperLeft;
			style.fontStyle = FontStyle.Bold;

			// Zeroes the green channel of the current GUI colour while keeping red, blue and
			// alpha.
			GUI.color = new Color( GUI.color.r,0,GUI.color.b, GUI.color.a);

			// Drops the oldest lines until the count fits at 16 pixels per line, so a 656-pixel
			// box keeps at most 41 lines.
			while(debug_log.Count > rect.height/16){
				debug_log.Dequeue();
			}

			string message = string.Empty;
			bool is_first = true;
			lock(debug_log){
				try{
				foreach( object m in debug_log )
				{
					if( is_first == false ) {
						message += "\n";
					}
					message += m.ToString();
					is_first = false;
				}
				}catch( System.Exception e ) {
					Debug.LogWarning( "e = " + e );
				}
			}	
			GUI.Box( rect, message, style ); 
		}
	}
	
	public static void Log( object message ) {
		if ( isValid() ) {
			Debug.Log( message );
		}
		if( isDraw ){
			// Each line of the message becomes its own entry, cut to its first 120 characters, so
			// one call may enqueue several entries.
			string[] splits = message.ToString().Split('\n');
			lock (debug_log) {
				foreach( string it in splits ) {
					debug_log.Enqueue( it.Length>120? it.Substring(0, 120):it );
				}
			}
		}
	}
	
	public static void Log( object message, Object context ) {
		if ( isValid() ) {
			Debug.Log( message, context );
		}
		if( isDraw ){
			string[] splits = message.ToString().Split('\n');
			lock (debug_log) {
				foreach( string it in splits ) {
					debug_log.Enqueue( it.Length>120? it.Substring(0, 120):it );
				}
			}
		}
	}

	public static void LogError( object message ) {
		if ( isValid() ) {
			// Forwards to Debug.LogWarning, the same as the LogWarning overloads.
			Debug.LogWarning( message );
		}
		if( isDraw ){
			string[] splits = message.ToString().Split('\n');
			lock (debug_log) {
				foreach( string it in splits ) {
					debug_log.Enqueue( it.Length>120? it.Substring(0, 120):it );
				}
			}
		}
	}
	
	public static void LogError( object message, Object context ) {
		if ( isValid() ) {
			Debug.LogWarning( message, context );
		}
		if( isDraw ){
			string[] splits = message.ToString().Split('\n');
			lock (debug_log) {
				foreach( string it in splits ) {
					debug_log.Enqueue( it.Length>120? it.Substring(0, 120):it );
				}
			}
		}
	}

	public static void LogWarning( object message ) {
		if ( isValid() ) {
			Debug.LogWarning( message );
		}
		if( isDraw ){
			string[] splits = message.ToString().Split('\n');
			lock (debug_log) {
				foreach( string it in splits ) {
					debug_log.Enqueue( it.Length>120? it.Substring(0, 120):it );
				}
			}
		}
	}

	public static void LogWarning( object message, Object context ) {
		if ( isValid() ) {
			Debug.LogWarning( message, context );
		}
		if( isDraw ){
			string[] splits = message.ToString().Split('\n');
			lock (debug_log) {
				foreach( string it in splits ) {
					debug_log.Enqueue( it.Length>120? it.Substring(0, 120):it );
				}
			}
		}
	}
}
