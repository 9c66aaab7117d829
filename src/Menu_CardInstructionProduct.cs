using UnityEngine;
using System.Collections;

/// <summary>
/// The skill inheritance effect: the teacher passes its leader skill to the student.
/// </summary>
public class Menu_CardInstructionProduct : MonoBehaviour {

	/// <summary>
	/// Coroutine. If the teacher's leader skill is not found, skill_name keeps its earlier text.
	/// </summary>
	public IEnumerator play(Param.User.UserCard instructer, Param.User.UserCard student)
	{
		Transform t = transform;
		BasicCard from = Card.create<BasicCard>(instructer.card_id, Libs.getChildGameObject(t, "instructer").transform, ResourcesPath.eCardTexType.Middle);
		BasicCard to = Card.create<BasicCard>(student.card_id, Libs.getChildGameObject(t, "student").transform, ResourcesPath.eCardTexType.Middle);
		UILabel skill = Libs.getChildComponent<UILabel>(t, "skill_name");
		if(skill != null)
		{
			Param.Skill.SkillData data;
			if(GP.Instance.getLeaderSkill(instructer.getLeaderSkillID(), out data))
			{
				skill.text = GP.getMsg(data.name_msg_id);
			}
		}
		NGUILibs.updateAllWidgetNGUI(t);

		Sound.Instance.playSE(Sound.eSERoot.SE015);
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		yield return StartCoroutine(NGUILibs.playTween(tweens, 0));

		// The cards are destroyed only after every tween has finished.
		Destroy(from.gameObject);
		Destroy(to.gameObject);
	}
}
