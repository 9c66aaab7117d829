using UnityEngine;

/// <summary>
/// Shows a fade of FadeSystem (the one behind the user's menus by default) while enabled.
/// </summary>
public class CallFade : MonoBehaviour
{
	public FadeSystem.eType Type = FadeSystem.eType.User;

	void OnEnable()
	{
		if (FadeSystem.IsInstance)
		{
			FadeSystem.Instance.setShow(Type, true);
		}
	}

	void OnDisable()
	{
		if (FadeSystem.IsInstance)
		{
			FadeSystem.Instance.setShow(Type, false);
		}
	}
}
