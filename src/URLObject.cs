/*
 * Holds the build type and server choice set on the component and exposes the most recently
 * awakened instance through Instance; isRelease reports whether the build type is one of the three
 * RELEASE values.
 */
using UnityEngine;

public class URLObject : MonoBehaviour {

	public enum ServerURL {
		AWS_Develop1 = 0,
		AWS_Develop2,
		AWS_Develop3,
		AWS_Develop4,
		AWS_Present1,
		AWS_Present2,
		AWS_Present3,
		Develop1,
		Develop2,
		Develop3,
		Develop4,
		Present1,
		Present2,
		Present3,
		AWS_Release1,
		AWS_Staging,
		AWS_Staging2,
		AWS_Staging3,
		Max

	};

	public enum eBuildType {
		MTX = 0,
		DEBUG,
		DEBUG2,
		RELEASE1,
		RELEASE2,
		RELEASE3
	};

	public eBuildType build_type_ = eBuildType.MTX;
	public ServerURL server_url_ = ServerURL.Develop1;


	// スタティックインスタンスを参照する
	public static URLObject Instance { get; private set; }

	/// <summary>
	/// Each Awake overwrites Instance, so the last instance to wake is the one returned.
	/// </summary>
	void Awake() {
		// インスタンスを表す変数Instanceに自身を代入します
		Instance = this;
	}

	public bool isRelease() {
		switch (build_type_) {
		case eBuildType.RELEASE1:
		case eBuildType.RELEASE2:
		case eBuildType.RELEASE3:
			return true;
		default:
			return false;
		}
	}
}
