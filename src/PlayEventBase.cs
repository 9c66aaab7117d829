using UnityEngine;

/// <summary>
/// Base of components that react to their object being shown (enabled) or hidden (disabled).
/// </summary>
public abstract class PlayEventBase : MonoBehaviour
{
	public enum eEvent
	{
		Show,
		Hidden,
	}

	protected abstract void OnEvent(eEvent id);

	void OnEnable()
	{
		OnEvent(eEvent.Show);
	}

	void OnDisable()
	{
		OnEvent(eEvent.Hidden);
	}
}
