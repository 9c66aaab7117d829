/*
 * Download progress panel. Awake binds the slider, three labels and the next indicator, clears the
 * numbers and hides both next and the whole panel until startDownload shows it. update refreshes
 * the labels and slider on each call, and showNext or hiddenNext toggle the next indicator.
 */
using UnityEngine;

public class Menu_Loading : MonoBehaviour
{
	private enum eLabel
	{
		Now_TotalByte,
		NowPer,
		Loading,
		
		MAX
	}
	
	private UISlider loading_progress_bar_;
	private UILabel[] labels_;
	private GameObject next_;
	private GameObject loading_obj_;

	/// ============================================================
	public void startDownload()
	{
		Libs.SetActive(this.loading_obj_, true);
	}
	
	public void update( float now_facter, int now, int total )
	{
		// Code 0 holds now and code 1 total while message 505 is fetched; code 0 is then replaced
		// by the percentage text for message 506, so the two fetches must stay in this order.
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, now);
		UserCtrlCodeStore.Instance.setUserCtrlCode(1, total);
		this.labels_[(int)eLabel.Now_TotalByte].text = GP.getMsg(505);
		
		// Example: 0.4567 gives 45.67, shown as "45.7"; 1.2 clamps to 100 and shows "100.0". The
		// slider still receives the unclamped factor.
		float nowPersend = now_facter * 100.0f;
		nowPersend = Mathf.Clamp(nowPersend, 0.0f, 100.0f);
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, nowPersend.ToString("0.0"));
		this.labels_[(int)eLabel.NowPer].text = GP.getMsg(506);
	
		this.loading_progress_bar_.sliderValue = now_facter;
	}
	
	public void showNext()
	{
		this.labels_[(int)eLabel.Loading].text = GP.getMsg(508);
		
		Libs.SetActive(this.next_, true);
	}
	
	public void hiddenNext()
	{
		Libs.SetActive(this.next_, false);
	}
	
	void Awake()
	{
		Transform loading_obj = this.transform.FindChild("loading_obj");
		
		Transform num_label = loading_obj.FindChild("progress Num");
		Transform text_label = loading_obj.FindChild("NowLoading_txt");
		
		this.loading_obj_ = loading_obj.gameObject;
		
		this.loading_progress_bar_ = Libs.getChildComponent< UISlider >(loading_obj, "Progress Bar");
		this.loading_progress_bar_.sliderValue = 0.0f;
		
		this.labels_ = new UILabel[(int)eLabel.MAX];
		
		this.labels_[(int)eLabel.Now_TotalByte] = Libs.getChildComponent< UILabel >(num_label, "num");
		this.labels_[(int)eLabel.NowPer] = Libs.getChildComponent< UILabel >(num_label, "percentage");
		this.labels_[(int)eLabel.Loading] = Libs.getChildComponent< UILabel >(text_label, "Label");
		
		this.labels_[(int)eLabel.Now_TotalByte].text = string.Empty;
		this.labels_[(int)eLabel.NowPer].text = string.Empty;
		this.labels_[(int)eLabel.Loading].text = GP.getMsg(507);
		
		this.next_ = Libs.getChildGameObject(loading_obj, "next");
		Libs.SetActive(this.next_, false);
		
		Libs.SetActive(this.loading_obj_, false);
	}
}
