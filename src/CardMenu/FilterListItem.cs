/*
 * Holds an id and text for one filter option, writes the text into the first UILabel under its
 * object, and toggles its child named checkmark.
 */
namespace CardMenu
{
	public class FilterListItem
	{
		public int id;
		public string text;
		public UnityEngine.GameObject obj;
		public FilterListItem()
		{
		}
		public void setup(UnityEngine.GameObject obj)
		{
			UILabel content_label = obj.GetComponentInChildren<UILabel>();
			content_label.text = text;
			this.obj = obj;
		}
		public void isCheckMark(bool check_mark)
		{
			UnityEngine.GameObject check_mark_go = obj.transform.FindChild("checkmark").gameObject;
			Libs.SetActive(check_mark_go,check_mark);
		}
	}
}
