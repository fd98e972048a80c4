/*
 * Shows the player's likes count in a Text label: Start fills it from ShopManager's current
 * display value and subscribes to changes, which rewrite it from the first argument; OnDestroy
 * unsubscribes while Singleton is valid.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerLikesControl : MonoBehaviour
{
    public Text LikesCountLabel;

    public void Start()
    {     
        Singleton.ShopManager.OnCurrencyDisplayValueChange += OnCurrencyDisplayValueChange;

        LikesCountLabel.text = Singleton.ShopManager.GetCurrencyDisplayValue(ShopManager.CurrencyType.CURRENCY_LIKES).ToString();
    }

    public void OnDestroy()
    {
        if (Singleton.IsValid)
        {
            Singleton.ShopManager.OnCurrencyDisplayValueChange -= OnCurrencyDisplayValueChange;
        }
    }

    void OnCurrencyDisplayValueChange(int iLikesValue, int iMatsValue)
    {
        LikesCountLabel.text = iLikesValue.ToString();
    }
}
