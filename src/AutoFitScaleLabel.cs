/*
 * Narrows a label's horizontal scale each frame so its drawn width stays within FitScale, going
 * back to the scale captured in Awake whenever the text differs from the text it started with.
 */
using UnityEngine;

public class AutoFitScaleLabel : MonoBehaviour {
	public float FitScale;
	
	public UILabel Target;

	Vector3 start_scale_;
	string start_text_ = string.Empty;
	
	// Use this for initialization
	void Awake () {
		if(Target == null) {
			Target = GetComponent<UILabel>();
		}

		if(Target != null) {
			start_text_ = Target.text;
			start_scale_ = Target.transform.localScale;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(Target != null) {
			if(start_text_ != Target.text) {
				Target.transform.localScale = start_scale_;
			}
			
			Transform obj = Target.transform;
			Vector3 scale = obj.localScale;
			float size = Target.relativeSize.x * scale.x;
			
			if(size > FitScale) {
				// Example: a relative width of 200 at scale 1 with FitScale 150 gives s 0.75, so
				// scale.x becomes 0.75.
				float s = FitScale / size;
				scale.x *= s;
				obj.localScale = scale;
			}
		}
	}
}
