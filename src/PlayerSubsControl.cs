/*
 * Shows the mats currency count in a Text label, read at Start from the profile viewer and
 * afterwards rewritten from the second argument of ShopManager's display-value change; OnDestroy
 * unsubscribes while Singleton is valid.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSubsControl : MonoBehaviour
{
    public Text SubsCountLabel;

	// Use this for initialization
	public void Start ()
    {        
        Singleton.ShopManager.OnCurrencyDisplayValueChange += OnCurrencyDisplayValueChange;

        SubsCountLabel.text = Singleton.DataManager.ProfileManager.Viewer.GetMatsCurrencyCount().ToString();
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
        SubsCountLabel.text = iMatsValue.ToString();
    }
}
