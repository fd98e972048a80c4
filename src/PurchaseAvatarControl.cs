/*
 * Shop card for one in-app purchase entry that shows a price or a watch-ad element, the pack value
 * and a matching pack image. SetPurchaseData fills everything; RefreshPurchasePrice updates only
 * the price text.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseAvatarControl : ItemAvatarControl
{
    public Text PurchasePrice;
    public GameObject WatchAd;
    public Text PurchaseValue;
    public Sprite[] InAppSprites;
    public Image InAppSprite;

    public override void SetAvatar(string avatarID, bool isAvailable)
    {

    }

    protected override void Update()
    {
        base.Update();

        if (transform.localScale.x == 1.0f)
        {
            canTick = true;
        }
    }

    public void SetPurchaseData(DataManager.ConfigDataManager.IapDescription iapDesc)
    {

        // The ad entry hides the price text and shows the watch-ad object instead of asking for a
        // store price.
        if (iapDesc.shopId == "SPECIAL_INTERNAL_AD")
        {
            PurchasePrice.gameObject.SetActive(false);
            WatchAd.gameObject.SetActive(true);
        }
        else
        {
            PurchasePrice.text = Singleton.InAppManager.GetStringPrice(iapDesc.shopId);

        }
        PurchaseValue.text = iapDesc.likeValue;
        // The fitter is enabled, the layout rebuilt at once and the fitter disabled again, to get
        // a one-shot resize to the new text without leaving it active.
        PurchaseValue.GetComponent<ContentSizeFitter>().enabled = true;
        LayoutRebuilder.ForceRebuildLayoutImmediate(PurchaseValue.rectTransform);
        PurchaseValue.GetComponent<ContentSizeFitter>().enabled = false;
        // The parent's horizontal layout group is switched on only after the value text has its
        // final size.
        PurchaseValue.transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = true;

        // The image is chosen by matching a sprite's name to the shop id. With no match, the image
        // keeps its current sprite.
        for (int i = 0; i < InAppSprites.Length; i++)
        {
            if (InAppSprites[i].name == iapDesc.shopId)
            {
                InAppSprite.sprite = InAppSprites[i];
                break;
            }
        }
    }

    public void RefreshPurchasePrice(DataManager.ConfigDataManager.IapDescription iapDesc)
    {
        // Ad entries have no price to refresh.
        if (iapDesc.shopId != "SPECIAL_INTERNAL_AD")
        {
            PurchasePrice.text = Singleton.InAppManager.GetStringPrice(iapDesc.shopId);

        }
    }
}
