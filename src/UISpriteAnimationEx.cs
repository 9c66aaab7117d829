using UnityEngine;

/// <summary>
/// A sprite animation with several clips: shows the sprites of the chosen clip in turn on the
/// UISprite of its object, framesPerSecond a second, looping.
/// </summary>
public class UISpriteAnimationEx : MonoBehaviour
{
	[System.Serializable]
	public class Clip
	{
		public string[] spriteNames;
	}

	public Clip[] clips;
	public int framesPerSecond = 30;

	private int clip_ = 0;
	private int frame_ = 0;
	private float delta_ = 0f;

	/// <summary>
	/// Plays clip index from its first sprite.
	/// </summary>
	public void SetClip(int index)
	{
		clip_ = index;
		frame_ = 0;
		delta_ = 0f;
		show();
	}

	void Update()
	{
		if (framesPerSecond <= 0)
		{
			return;
		}
		delta_ += Time.deltaTime;
		float rate = 1f / framesPerSecond;
		while (delta_ >= rate)
		{
			delta_ -= rate;
			frame_++;
			show();
		}
	}

	private void show()
	{
		if (clips == null || clip_ < 0 || clip_ >= clips.Length || clips[clip_].spriteNames == null || clips[clip_].spriteNames.Length == 0)
		{
			return;
		}
		string[] names = clips[clip_].spriteNames;
		frame_ %= names.Length;
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = names[frame_];
		}
	}
}
