using UnityEngine;

/// <summary>
/// The world map's HUD: the collider that takes the map's scroll drags and the sky widget whose
/// colour the quest manager sets.
/// </summary>
public class Menu_QuestWorldHUD : MonoBehaviour {

	public BoxCollider ScrollCollider { get; private set; }
	public UIWidget Sky { get; private set; }

	private void Awake()
	{
		Transform t = transform;
		ScrollCollider = Libs.attachComponent<BoxCollider>(Libs.getChildGameObject(t, "ScrollCollider"));
		Sky = Libs.getChildComponent<UISprite>(t, "Sky");
	}
}
