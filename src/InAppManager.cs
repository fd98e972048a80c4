/*
 * Registers every shop entry except the internal ad entry as a consumable product with Unity IAP.
 * Once the store is up, it asks the server either to restore purchases (for verified users) or to
 * register the player. Only that server reply marks the shop ready and raises InAppInitedEvent.
 * Until then, prices read as unavailable and purchases are refused. A purchase's receipt goes to
 * the server, and the verdict ends in PurchaseFinishedEvent with a success flag and either a
 * quantity or an error text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Networking;

public class InAppManager : BaseSingletonObject, IStoreListener {

    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Carries the product from ProcessPurchase to OnServerPurchaseResponse, so a verdict is
    /// matched to the most recently processed product.
    /// </summary>
    private Product purchasedProduct;

    /// <summary>
    /// Set only by the server callbacks, never by OnInitialized, so a store that initialized but
    /// got no accepted server reply still counts as unavailable.
    /// </summary>
    private bool isInited = false;

    public delegate void PurchaseFinished(bool valid, string error);
    /// <summary>
    /// Starts with an empty delegate so raising the event with no subscribers does not throw.
    /// </summary>
    public event PurchaseFinished PurchaseFinishedEvent = delegate { };

    public delegate void InAppInited();
    public event InAppInited InAppInitedEvent = delegate { };

    protected override void InitInternal()
    {
        base.InitInternal();

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        List<DataManager.ConfigDataManager.IapDescription> products = Singleton.DataManager.ConfigManager.Viewer.GetShopList();

        foreach (DataManager.ConfigDataManager.IapDescription x in products) {

            // The internal ad entry shares the shop list but is not a store product, so it is left
            // out of the catalog.
            if (x.shopId != "SPECIAL_INTERNAL_AD")
            {
                builder.AddProduct(x.shopId, ProductType.Consumable);
            }
        }

        // Initialization finishes asynchronously through OnInitialized or OnInitializeFailed on
        // this listener.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        // Verified users get their purchases restored; others are first registered and receive
        // credentials.
        if (Singleton.DataManager.ProfileManager.Viewer.IsVerifiedUser())
        {
            Singleton.ServerManager.Get("/iap/restore", OnServerRestoreResponse);
        }
        else
        {
            Singleton.ServerManager.Get("/iap/player", OnServerInitResponse);
        }
    }

    /// <summary>
    /// isInited stays false, so GetStringPrice keeps returning UNAVAILABLE and PurchaseProduct
    /// reports SHOP UNAVAILABLE.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogWarning("IAP INIT FAILED!");
    }

    /// <summary>
    /// Returns "UNAVAILABLE" until the server response has marked the shop as ready or when the ID
    /// is unknown.
    /// </summary>
    public string GetStringPrice(string storeSpecificId)
    {
        string strPrice = "UNAVAILABLE";

        if (!isInited)
            return strPrice;

        Product product = controller.products.WithStoreSpecificID(storeSpecificId);

        if (product != null)
        {
            Debug.Log(product.metadata.isoCurrencyCode);
            Debug.Log(product.metadata.localizedPrice);

            // "0.##" drops trailing zeros: 4.99 USD gives "4.99 USD", while 5.00 gives "5 USD".
            strPrice = string.Format("{0:0.##} {1}",
                product.metadata.localizedPrice,
                product.metadata.isoCurrencyCode);
        }

        return strPrice;
    }

    public void PurchaseProduct(string productId)
    {
        if (!isInited)
        {
            PurchaseFinishedEvent(false, "SHOP UNAVAILABLE");
            return;
        }

        // The result comes back through ProcessPurchase or OnPurchaseFailed.
        controller.InitiatePurchase(productId);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        purchasedProduct = e.purchasedProduct;
       

        Debug.Log("PROCESS PURCHASE " + e.ToString());

        WWWForm form = new WWWForm();
        form.AddField("receipt", e.purchasedProduct.receipt);
        form.AddField("user", Singleton.DataManager.ProfileManager.Viewer.GetCredentialsID());

        Singleton.ServerManager.Post("/iap/verify", form, OnServerPurchaseResponse);

        // Complete is returned at once, so the store finishes the transaction without waiting for
        // the server's verdict, which arrives later in OnServerPurchaseResponse.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.LogWarning("PURCHASE FAILED");
        PurchaseFinishedEvent(false, string.Empty);
    }

    public void OnServerInitResponse(bool valid, string data)
    {
        if (valid)
        {
            ServerResponse d = JsonUtility.FromJson<ServerResponse>(data);
            // Only status "new" stores credentials and opens the shop; any other reply leaves it
            // unavailable.
            if (d.status == "new")
            {
                Singleton.DataManager.ProfileManager.Writer.SetCredentials(d.data);
                isInited = true;
                InAppInitedEvent();
            }
        }
    }

    public void OnServerRestoreResponse(bool valid, string data)
    {
        Debug.Log("ON SERVER RESTORE");
        if (valid)
        {
            ServerResponse d = JsonUtility.FromJson<ServerResponse>(data);
            if (d.status == "new")
            {
                // data must be an integer amount of likes; int.Parse throws on anything else.
                Singleton.ShopManager.AddCurrency(ShopManager.CurrencyType.CURRENCY_LIKES, int.Parse(d.data));
            }
        }

        // Unlike the registration path, the shop opens here whatever the server answered.
        isInited = true;
        Debug.Log("IN APP INITED CALLBACK");
        InAppInitedEvent();
    }

    public void OnServerPurchaseResponse(bool valid, string data)
    {
        // valid separates transport failure from the server's answer, and only the exact body
        // "true" counts as an accepted receipt.
        if (valid && data == "true")
        {
            // On success, the string argument of the event carries the configured quantity instead
            // of an error.
            String quantity = Singleton.DataManager.ConfigManager.Viewer.GetPurchaseQuantity(purchasedProduct.definition.storeSpecificId);
            PurchaseFinishedEvent(true, quantity);
        }
        else if (!valid)
        {
            PurchaseFinishedEvent(false, "Network Error");
        }
        else
        {
            PurchaseFinishedEvent(false, "Invalid Receipt");
        }
    }
}
