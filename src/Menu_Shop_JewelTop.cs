/*
 * Builds and runs the jewel shop screen. Awake finds the labels, sets the scroll list's item
 * prefab and links the close button, then starts setup as a coroutine. setup shows the jewel
 * count, asks the native plugin for product data and fills the list with one item per shop entry.
 * Clicks from the close button and from every list item go to onClick, which closes the shop,
 * warns when a purchase would pass the cap, or starts billing. Every dialog is held in the one
 * shop_dialog field, so opening a new one destroys the old one, and the waiting coroutines end
 * once it is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_Shop_JewelTop : MonoBehaviour
{
    /// <summary>
    /// These values index labels_, and MAX sets the array's size.
    /// </summary>
    enum eLabel : int {
        Num = 0,    //所持ジュエル数
		Title,		//タイトル
		NoItem,		//項目なし
		MAX,
    }

    private List<Menu_Shop_JewelListItem> items_;
    private ScrollList list_;
	private UILabel[] labels_;
    private UIButton	button_;	//閉じるボタン

    /// <summary>
    /// Set when billing starts for an item, and cleared once a dialog that showShopDialog or
    /// showShopInfoDialog is waiting on closes.
    /// </summary>
    private Menu_Shop_JewelListItem selectItem_;
    /// <summary>
    /// Holds at most one dialog at a time, and each show method destroys the previous one first.
    /// </summary>
    private GameObject shop_dialog;
	// Use this for initialization
	void Awake () {
        list_ = Libs.attachComponent<ScrollList>(gameObject);

        Transform root = transform;
        Transform main = root.FindChild("jewellist");

        labels_ = new UILabel[(int)eLabel.MAX];
        labels_[(int)eLabel.Num] = Libs.getChildComponent<UILabel>(main, "top/Label");
        labels_[(int)eLabel.Title] = Libs.getChildComponent<UILabel>(root, "title/Label");
        labels_[(int)eLabel.NoItem] = Libs.getChildComponent<UILabel>(root, "jewellist/Label_failure");

        list_.ItemPrefab = new GameObject[1];
        list_.ItemPrefab[0] = Resources.Load("Prefabs/NGUI/Item/shop/shop_list_item_jewel") as GameObject;

        button_ = Libs.getChildComponent<UIButton>(main, "BTN_close");
        // Sends the close button's click to onClick on this object, the same handler that list
        // item buttons use.
        NGUILibs.registerButtonMsgNGUI(button_.gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
        
        Param.Shop.JewelShopItem[] shop_param = GP.Instance.JewelShopItem;
        // Runs as a coroutine because setup waits across frames for the native product request.
        StartCoroutine(setup(shop_param, GP.Instance.UserMasterData.jewel));
    }

    void OnApplicationQuit()
    {
    }
    
    void setLabel(eLabel label,string msg)
    {
        // Skips a label whose child object was not found, so its text is simply left unset.
        if(!labels_[(int)label])
        {
            return;
        }
        labels_[(int)label].text = msg;
    }


    IEnumerator setup(Param.Shop.JewelShopItem[] items, int now_jewel_num)
    {
        setJewelNumText(now_jewel_num);
        setLabel(eLabel.Title, GP.getMsg(3200006));
		// The NoItem label is hidden first and shown only for a null array, so an empty array
		// still builds an empty list without the message.
		if(labels_[(int)eLabel.NoItem])
		{
			labels_[(int)eLabel.NoItem].gameObject.SetActive(false);
		}

		if(items==null)
		{
			if(labels_[(int)eLabel.NoItem])
			{
				labels_[(int)eLabel.NoItem].gameObject.SetActive(true);
			}
			yield break;
		}

        // リストアイテムを作る。

        string[] temp_products = new string[items.Length];
        for (int i = 0; i < temp_products.Length; ++i)
             temp_products[i] = items[i].product_id;

       // If the request starts, this waits one frame at a time until the status is no longer
       // PENDING. If it fails to start, the error is only logged and the list is still built.
       if(NativePlugin.requestProduct(temp_products))
       {
            while(NativePlugin.getRequestStatus() == NativePlugin.RESULT_STATUS.PENDING)
            {
                yield return 0;
            }
       }
       else
       {
            Debug.Log("[RequestProduct Error] ErrorCode:"+NativePlugin.getErrorCode());
       }

        items_ = new List<Menu_Shop_JewelListItem>();

        list_.Clear();
        foreach (Param.Shop.JewelShopItem itr in items)
        {
            // Index 0 picks the single prefab set in Awake.
            GameObject obj = list_.Add(0);
            Menu_Shop_JewelListItem item = Libs.attachComponent<Menu_Shop_JewelListItem>(obj);
            // Objects without the component are skipped, so items_ can hold fewer entries than the
            // array.
            if (item == null) continue;

            item.setup(obj, itr);
            items_.Add(item);

            if (item.Button != null)
            {
                NGUILibs.registerButtonMsgNGUI(item.Button, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
            }
        }
        list_.Reposition();
        list_.Grid.repositionNow = true;

        // The alert shows only above 9999, so 10000 triggers it and 9999 does not.
        if (isMaximumNumJewlel(now_jewel_num))
        {
            StartCoroutine(showMaximumAlertDialog(false));
        }
        
        yield break;
    }

    public void setJewelNumText(int now_jewel_num) {
        int num;
        // The display caps at 9999, so a count of 12000 shows "9999".
        if (now_jewel_num >= 9999)
        {
            num = 9999;
        }
        else
        {
            num = now_jewel_num;
        }
        setLabel(eLabel.Num, num.ToString());
    }

    public IEnumerator showMaximumAlertDialog(bool isBuy)
    {
        if (!isBuy)
        {
            // Both branches use the same title and button text and differ only in the message:
            // 3200008 when the shop opens, 3200009 when a purchase is refused.
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, Message.getMessage(3200007), Message.getMessage(3200008), GP.getMsg(300), string.Empty));
        }
        else 
        {
            yield return StartCoroutine(Singleton<StaticUI>.Instance.openCommonDialog(StaticUI.eCommonDialogType.Check, Message.getMessage(3200007), Message.getMessage(3200009), GP.getMsg(300), string.Empty));
        }
        updateCallFade();
    }

    public IEnumerator showShopDialog()
    {
        if (shop_dialog != null)
        {
            Destroy(shop_dialog);
            shop_dialog = null;
        }
        // The dialog's close callback onClickBuy destroys shop_dialog, which ends the wait loop
        // below.
        shop_dialog = (GameObject)Instantiate( Resources.Load("Prefabs/NGUI/Panel/shop/Panel_shop_dialog") as GameObject );

        Menu_Shop_JewelBuy dialog = Libs.attachComponent<Menu_Shop_JewelBuy>(shop_dialog);
        dialog.setup(selectItem_);
        dialog.onCloseClickCB = onClickBuy;

        Libs.bindTransform(this.transform, dialog.transform);

        // Unity treats a destroyed object as false here, so the loop ends the frame after Destroy.
        while (shop_dialog)//閉じられるまで待つ。
        {
            yield return 0;
        }
        selectItem_ = null;
        yield break;
    }

    /// <summary>
    /// Shared by the three notification wrappers below, which differ only in the title and message
    /// ids they pass.
    /// </summary>
    private IEnumerator showShopInfoDialog(int title_id, int message_id)
    {
        if (shop_dialog != null)
        {
            Destroy(shop_dialog);
            shop_dialog = null;
        }
        shop_dialog = (GameObject)Instantiate(Resources.Load("Prefabs/NGUI/Panel/Common/Panel_dialog2_nobutton") as GameObject);

        Menu_Shop_JewelBuy dialog = Libs.attachComponent<Menu_Shop_JewelBuy>(shop_dialog);
        dialog.setupForNortification(title_id, message_id);
        dialog.onCloseClickCB = onClickBuy;

        Libs.bindTransform(this.transform, dialog.transform);

        while (shop_dialog)//閉じられるまで待つ。
        {
            yield return 0;
        }
        selectItem_ = null;
        yield break;
    }

    public IEnumerator showClearUpDialog()
    {
        yield return StartCoroutine(showShopInfoDialog(3200015,3200016));
    }

    public IEnumerator showChancelDialog()
    {
        yield return StartCoroutine(showShopInfoDialog(3200017, 3200018));
    }

    public IEnumerator showBillingStartErrorDialog()
    {
        yield return StartCoroutine(showShopInfoDialog(3200019, 3200020));
    }

    public bool isMaximumNumJewlel(int num)
    {
        // The test is strictly greater than, so a total of exactly 9999 is still allowed.
        if (num > 9999)
        {
            return true;
        }
        return false;
    }

    private void updateCallFade()
    {
        // Disabling and then re-enabling the CallFade component runs its disable and enable
        // handlers again.
        transform.GetComponentInChildren<CallFade>().enabled = false;
        transform.GetComponentInChildren<CallFade>().enabled = true;
    }

    void onClickBuy()
    {
        if (shop_dialog != null)
        {
            Destroy(shop_dialog);
            updateCallFade();
        }   
    }

    /// <summary>
    /// Registered as Billing.OnEndCB just before billing starts, and it clears itself so later
    /// billing runs do not call back here.
    /// </summary>
    void onBillingEndCB(bool is_error)
    {
        if (is_error)
        {
            updateCallFade();
        }
        Billing.OnEndCB = null;
    }

	void onClick( GameObject obj )
	{
        // While billing is running, every click is ignored, including the close button.
        if (Billing.isBilling()) return;

		if( obj == button_.gameObject)
		{
            Singleton<StaticUI>.Instance.closeJewelShop();
			return;
		}

        foreach (Menu_Shop_JewelListItem itr in items_)
        {
            if (itr.Button.gameObject == obj)
            {
                Param.Shop.JewelShopItem data = itr.getData();
                // Checks the total after the purchase. With 9500 held and an item worth 600, the
                // total of 10100 is above the cap, so the alert shows instead of billing.
                if(isMaximumNumJewlel(GP.Instance.UserMasterData.jewel + data.item_value))
                {
                    StartCoroutine(showMaximumAlertDialog(true));
                }
                else
                {
                    selectItem_ = itr;
                    Billing.OnEndCB = onBillingEndCB;
                    // The billing coroutine runs on CoroutinePlayer's instance, not on this
                    // component.
                    CoroutinePlayer.Instance.StartCoroutine(Billing.billingProc(data.product_id));
                }
                break;
            }
        }
	}
}
