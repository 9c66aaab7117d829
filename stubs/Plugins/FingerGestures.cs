// Stand-in for FingerGestures: the pinch gesture that QuestMap's OnPinch(PinchGesture) receives. No recognizer runs here; whoever sends OnPinch fills one in.
using UnityEngine;

public enum ContinuousGesturePhase
{
	None,
	Started,
	Updated,
	Ended,
}

/// <summary>
/// A two-finger pinch: its phase, the screen position between the fingers and the change of their distance since the last update.
/// </summary>
public class PinchGesture
{
	public ContinuousGesturePhase Phase { get; set; }
	public Vector2 Position { get; set; }
	public float Delta { get; set; }
}
