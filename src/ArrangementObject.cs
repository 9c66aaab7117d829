/*
 * Splits a requested count into prefab instances, trying the prefabs that stand for the largest
 * counts first, and lays them out in a horizontal row that can wrap into more lines. setObjectNum
 * drives the work. It first calls calcMoveUPObjects, which destroys the old instances through
 * clear and builds new ones under a child "anchor" object, filling objects_ and Objects. It then
 * places each instance and shifts the anchor when the row is centered. Awake runs this once with
 * FirstNum when IsUseFirstNum is set.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Game/UI/ArrangmentObject")]
public class ArrangementObject : MonoBehaviour {
	public enum Arrangement {
		HORIZON_LEFT_TO_RIGHT,
		HORIZON_RIGHT_TO_LEFT,
		HORIZON_CENTER
	}
	
	public Arrangement ObjectArrangement;

	[System.Serializable]
	public class MoveUP {
		public GameObject prefab;
		public float size;
		/// <summary>
		/// moveup_num is how many counted units one instance of prefab stands for; size is the
		/// width used instead of the scale when IsForceSize is set.
		/// </summary>
		public int moveup_num = 1;
	
		public MoveUP() { }
		public MoveUP(GameObject _prefab, int _moveup_num, float _size) {
			prefab = _prefab;
			moveup_num = _moveup_num;
			size = _size;
		}
	}
	
	public List<MoveUP> Prefab;
	List<MoveUP> objects_;
	GameObject anchor_;

	public List<GameObject> Objects { get; private set; }

	public bool IsForceSize;

	public int OneLineMaxSize;
	public float OneLineHeight;

	public bool IsUseFirstNum;
	public int FirstNum;

	// Use this for initialization
	void Awake () {
		if(IsUseFirstNum) {
			setObjectNum(FirstNum);
		}
	}

	void Start() {
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	/// <summary>
	/// Sorts in descending moveup_num, so the split below tries the largest units first.
	/// </summary>
	int sortMoveupNum(MoveUP a, MoveUP b) {
		return b.moveup_num - a.moveup_num;
	}

	void calcMoveUPObjects(int object_num) {
		if(Prefab == null) {
			return;
		}

		clear();

		if(anchor_ == null) {
			// Reuses an existing child named "anchor" before creating a new one.
			anchor_ = Libs.getChildGameObject(transform, "anchor");
		}
		if(anchor_ == null) {
			anchor_ = new GameObject("anchor");
		}
		
		Libs.bindTransform(transform, anchor_.transform);
		Transform anchor = anchor_.transform;
		
		Prefab.Sort(sortMoveupNum);
		int remain = object_num;
		List<MoveUP> instantiates = new List<MoveUP>();
		
		for(int i=0; i<Prefab.Count; ++i) {
			MoveUP mup = Prefab[i];
			// Entries larger than the remainder are skipped, but non-positive ones pass and are
			// set to 1, so the division below never divides by zero.
			if(remain < mup.moveup_num && mup.moveup_num > 0) {
				continue;
			}

			if(mup.moveup_num <= 0) {
				mup.moveup_num = 1;
			}
			// Example: entries of 10 and 1 with object_num 23 give two 10-instances (remain 3),
			// then three 1-instances, for five objects.
			int num = remain / mup.moveup_num;
			for(int j=0; j<num; ++j) {
				instantiates.Add(mup);
			}

			remain -= num * mup.moveup_num;
		}
		
		objects_ = new List<MoveUP>();

		Objects = new List<GameObject>();
		
		int count = instantiates.Count;
		for(int i=0; i<count; ++i) {
			MoveUP mup = instantiates[i];
			GameObject obj = Instantiate(mup.prefab) as GameObject;
			Libs.bindTransform(anchor, obj.transform);

			// The copy holds the instance, not the prefab, so clear destroys only spawned objects.
			MoveUP m = new MoveUP();
			m.prefab = obj;
			m.moveup_num = mup.moveup_num;
			m.size = mup.size;
			
			objects_.Add(m);

			Objects.Add(obj);
		}
	}
	
	public void clear() {
		if(objects_ == null) {
			return;
		}
		int count = objects_.Count;
		for(int i=0; i<count; ++i) {
			Destroy(objects_[i].prefab);
			objects_[i].prefab = null;
		}
		objects_.Clear();
	}
	
	public void setObjectNum(int num) {
		calcMoveUPObjects(num);

		float position = 0.0f;
		float height = 0.0f;
		int one_line_count = 0;
		
		// The loop runs over the instances actually made, which can be fewer than the requested
		// count.
		num = objects_.Count;
		for(int i=0; i<num; ++i) {
			MoveUP obj = objects_[i];
			Transform trans = obj.prefab.transform;
			Vector3 local_pos = Vector3.zero;
			
			float obj_size = trans.localScale.x;
			if(IsForceSize) {
				obj_size = obj.size;
			}
			
			switch(ObjectArrangement) {
			case Arrangement.HORIZON_CENTER:
				local_pos.x += position + (obj_size / 2.0f);
				break;
			case Arrangement.HORIZON_LEFT_TO_RIGHT:
				local_pos.x += position;
				break;
			case Arrangement.HORIZON_RIGHT_TO_LEFT:
				local_pos.x -= position;
				break;
			}
			
			local_pos.y = height;
			
			trans.localPosition = local_pos;
			
			position += obj_size;

			// Once the line's width reaches OneLineMaxSize, the next object starts again at x 0,
			// OneLineHeight lower.
			if(OneLineMaxSize > 0) {
				++one_line_count;
				if(position >= OneLineMaxSize) {
					position = 0.0f;
					height -= OneLineHeight;
					one_line_count = 0;
				}
			}
		}

		Vector3 anchor_pos = Vector3.zero;
		switch(ObjectArrangement) {
		case Arrangement.HORIZON_CENTER:
			// Example: three objects of width 2 give position 6, so the anchor moves to -3 and the
			// centers at 1, 3 and 5 become -2, 0 and 2. After a wrap, position holds only the last
			// line's width.
			anchor_pos.x -= position * 0.5f;
			break;
		case Arrangement.HORIZON_LEFT_TO_RIGHT:
		case Arrangement.HORIZON_RIGHT_TO_LEFT:
			break;
		}
		anchor_.transform.localPosition = anchor_pos;

		NGUILibs.updateAllWidgetNGUI(transform);
	}
}
