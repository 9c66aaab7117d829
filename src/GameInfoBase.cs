using UnityEngine;

/// <summary>
/// One line of the debug information overlay (FPS, revision, server).
/// </summary>
public abstract class GameInfoBase : MonoBehaviour
{
	public abstract string getInfo();
	public abstract Color getNowColor();
}
