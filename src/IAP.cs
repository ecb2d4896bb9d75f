/*
 * Sells nine consumable products through Unity's purchasing library and turns each completed
 * purchase into consumable items or crystals on PlayerDataHolder.Link. Start registers the
 * catalogue and initializes; OnInitialized keeps the controller that later lookups and purchases
 * need. A purchase starts from a "click_buy_product" message or BuyProductId, passes BuyClic's
 * one-at-a-time guard, and ends in ProcessPurchase or OnPurchaseFailed, both of which clear that
 * guard. Only the first instance is kept, in the static Link, across scene loads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class IAP : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Holds the first instance created; Awake destroys any later one.
    /// </summary>
    public static IAP Link = null;
    private IStoreController m_Controller;
    private IAppleExtensions m_AppleExtensions;
    private bool m_IsGooglePlayStoreSelected;
    private string m_LastTransationID, m_LastReceipt;

    private bool m_IsLoggedIn;
    /// <summary>
    /// Set by BuyClic while a purchase is open and cleared by ProcessPurchase, OnPurchaseFailed or
    /// a failed product lookup; while set, new buy requests are refused.
    /// </summary>
    private bool m_PurchaseInProgress = false;
    private Selectable m_InteractableSelectable;
	
	private int m_SelectedItemIndex = -1;
	private string CRISTAL_STRING = "CRISTAL_STRING";
	/// <summary>
	/// Nine consumable products, each pairing a store product ID with an amount: three BUFF entries
	/// granting 1, 5 or 20 consumable items and six CRYSTAL entries granting 50 to 9000 crystals.
	/// The list order is the key GetCostByKey takes.
	/// </summary>
	public static readonly List<MyProduct> ModuleTd2Products = new List<MyProduct>
	{
		new MyProduct { Key = "com.dramerix.module_2.consum.1", Value = 1,	type = ModuleTd2ProductType.BUFF },
		new MyProduct { Key = "com.dramerix.module_2.consum.2", Value = 5, 	type = ModuleTd2ProductType.BUFF },
		new MyProduct { Key = "com.dramerix.module_2.consum.3", Value = 20, 	type = ModuleTd2ProductType.BUFF },
		new MyProduct { Key = "com.dramerix.module_2.crystal.1", Value = 50, 		type = ModuleTd2ProductType.CRYSTAL },
		new MyProduct { Key = "com.dramerix.module_2.crystal.2", Value = 320, 		type = ModuleTd2ProductType.CRYSTAL },
		new MyProduct { Key = "com.dramerix.module_2.crystal.3", Value = 750, 		type = ModuleTd2ProductType.CRYSTAL },
		new MyProduct { Key = "com.dramerix.module_2.crystal.4", Value = 1600, 		type = ModuleTd2ProductType.CRYSTAL },
		new MyProduct { Key = "com.dramerix.module_2.crystal.5", Value = 4100, 		type = ModuleTd2ProductType.CRYSTAL },
		new MyProduct { Key = "com.dramerix.module_2.crystal.6", Value = 9000, 		type = ModuleTd2ProductType.CRYSTAL },
	};


    /// <summary>
    /// Callback from UnityPurchasing.Initialize on success: stores the controller, hooks the
    /// deferred-purchase listener, logs the available items and broadcasts the full product array
    /// as "products_updated".
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("On Initialized");
        
        _OnInitializeFailed = false;
        
        m_Controller = controller;
        m_AppleExtensions = extensions.GetExtension<IAppleExtensions>();
        m_AppleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
        
        InitUI(controller.products.all);
        
        Debug.Log("Available items:");
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ",
                    new[]
                    {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString,
                        item.transactionID,
                        item.receipt,
                    }));
            }
        }

        if (m_Controller.products.all.Length > 0)
        {
            m_SelectedItemIndex = 0;
        }

        for (var i = 0; i < m_Controller.products.all.Length; i++)
		{
            var product = m_Controller.products.all[i];
            var productName = $"{product.metadata.localizedTitle} - {product.metadata.localizedPriceString}";
		}

		Messenger<Product[]>.Broadcast("products_updated", controller.products.all, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    
    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
    
    
    /// <summary>
    /// Called by the store for each completed transaction. Every entry whose key matches the
    /// purchased ID adds its Value to the consumable or crystal total; for example, buying the
    /// third CRYSTAL entry adds 750 crystals and nothing consumable. Each non-zero total is granted
    /// to PlayerDataHolder.Link with a reward sound.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        // Keeps a per-product purchase count in PlayerPrefs under the product ID, starting from 0.
        PlayerPrefs.SetInt(e.purchasedProduct.definition.id,PlayerPrefs.GetInt(e.purchasedProduct.definition.id,0) + 1);
		
        int toAddCrystals = 0;
		int toAddConsum = 0;
		foreach (var product in ModuleTd2Products)
		{
			if (e.purchasedProduct.definition.id == product.Key)
			{
				switch (product.type)
				{
					case ModuleTd2ProductType.BUFF:
						toAddConsum += product.Value;
						break;
					case ModuleTd2ProductType.CRYSTAL:
						toAddCrystals += product.Value;
						break;
					default:
						break;
					
				}
			}
		}
		if (toAddConsum > 0)
		{
			PlayerDataHolder.Link.AddConsumableitems(toAddConsum);
			
			Messenger<string,float>.Broadcast("Play_sound", "reward01", 1f, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
		if (toAddCrystals > 0)
		{
			PlayerDataHolder.Link.AddCrystals(toAddCrystals);
			
			Messenger<string, float>.Broadcast("Play_sound", "reward01", 1f, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		
	    // The last transaction ID and receipt are kept only in these fields and overwritten by the
	    // next purchase.
	    m_LastTransationID = e.purchasedProduct.transactionID;
		m_LastReceipt = e.purchasedProduct.receipt;

		m_PurchaseInProgress = false;
      
        // Complete tells the store the purchase is finished, so the reward must already be granted
        // above.
        return PurchaseProcessingResult.Complete;
        
    }

    private void InitUI(IEnumerable<Product> items)
    {
        foreach (var item in items)
        {
            var productName = string.Format("{0} - {1}", item.metadata.localizedTitle, item.metadata.localizedPriceString);
        }
    }

    
    /// <summary>
    /// Store callback for a failed purchase; it only logs and frees the purchase guard.
    /// </summary>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        m_PurchaseInProgress = false;
    }
    private bool tmpFail  = true;
    /// <summary>
    /// Reads true until OnInitialized succeeds, because tmpFail starts as true; OnInitializeFailed
    /// sets it to true again.
    /// </summary>
    public bool _OnInitializeFailed
    {
        get
        {
            return tmpFail;
        }
        set
        {
            tmpFail = value;
        }
    }
    /// <summary>
    /// Callback when initialization fails: m_Controller stays unset, and three reasons get their
    /// own log line while any other gets only the generic one.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        _OnInitializeFailed = true;
        
        Debug.Log("Billing failed to initialize!");
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    
    #region life Cycle

    /// <summary>
    /// Every instance registers the buy listener; the first becomes Link and persists across scene
    /// loads, and any later one destroys itself, its OnDestroy dropping the listener it added.
    /// </summary>
    public void Awake()
    {
        Messenger<string>.AddListener("click_buy_product", BuyClic);
        if (Link == null)
        {
            Link = this;
            DontDestroyOnLoad(this);
        }
        else
        {
            Destroy(this);
        }
    }

    private void OnDestroy()
    { Messenger<string>.RemoveListener("click_buy_product", BuyClic);
      
    }

    void Start()
    {
        
        InitPurchase();
    }


    /// <summary>
    /// Registers each entry of ModuleTd2Products as a consumable and starts initialization; the
    /// outcome arrives later through OnInitialized or OnInitializeFailed.
    /// </summary>
    public void InitPurchase()
    {
        var module = StandardPurchasingModule.Instance();
        
        var builder = ConfigurationBuilder.Instance(module);
        
        foreach (var pr in ModuleTd2Products)
        {
            // The product key doubles as the store-specific ID for each of the three listed
            // stores.
            builder.AddProduct(pr.Key, ProductType.Consumable,
                new IDs
                {
                    { pr.Key, MacAppStore.Name },
                    { pr.Key, TizenStore.Name },
                    { pr.Key, MoolahAppStore.Name }
                });
        }
		
        UnityPurchasing.Initialize(this, builder);

        
    }
    
    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored.");
    }
   
    #endregion life Cycle

    #region PurchasingOperations

    public void LoginResult(LoginResultState state, string errorMsg)
    {
        if (state == LoginResultState.Ok)
        {
            m_IsLoggedIn = true;
            
        }
        else
        {
            m_IsLoggedIn = false;
            
        }

        Debug.Log("LoginResult: state: " + state.ToString() + " errorMsg: " + errorMsg);
    }

    public void RegisterSucceeded(string cmUserName)
    {
        Debug.Log(string.Format("RegisterSucceeded: cmUserName = {0}", cmUserName));
    }

    public void RegisterFailed(FastRegisterError error, string errorMessage)
    {
        Debug.Log(string.Format("RegisterFailed: error = {0}, errorMessage = {1}", error.ToString(), errorMessage));
    }

    /// <summary>
    /// The index is into the store's product array, not ModuleTd2Products, and needs m_Controller
    /// from OnInitialized.
    /// </summary>
    public void BuyProductId(int index)
    {
        BuyClic(m_Controller.products.all[index].definition.id);
    }
    
    
    /// <summary>
    /// Returns the localized price of ModuleTd2Products[key]; for example, key 3 gives the first
    /// CRYSTAL entry's price. An empty string means no controller yet, a key outside 0..8, or no
    /// store product with that ID.
    /// </summary>
    public string GetCostByKey(int key) // from 0
    {
        string productCost = string.Empty;
        if (m_Controller != null)
        {
            foreach (var product in m_Controller.products.all)
            {
                if (key >= 0 && ModuleTd2Products.Count > key && (product).definition.id == ModuleTd2Products[key].Key)
                {
                    productCost = product.metadata.localizedPriceString;
                    break;
                }
            }
        }
        return productCost;
    }
    
    
    public UnityEngine.Purchasing.Product[] GetProducts
    {
        get { return m_Controller.products.all; }
    }


    /// <summary>
    /// Null when the controller or its product list is missing, when no ID matches, or as soon as
    /// the scan meets a null product or definition.
    /// </summary>
    private Product GetByName(string name)
    {
        if( m_Controller       == null ) { return null; }
        if( m_Controller.products  == null) { return null; }
        if( m_Controller.products.all == null ) { return null; }
        
        foreach (Product p in m_Controller.products.all)
        {
            if( p      == null ) { return null; }
            if(p.definition == null ) { return null; }
            if(p.definition.id == name)
            {
                return p;
            }
        }
        return null;
    }
    
    /// <summary>
    /// An index past the end falls back to the first product; null only when there are none.
    /// </summary>
    private Product GetByIndex(int index)
    {
        if(  m_Controller.products.all.Length > index ) { return m_Controller.products.all[index]; }
        if(  m_Controller.products.all.Length > 0     ) { return m_Controller.products.all[0];     }
        return null;
    }
    
    /// <summary>
    /// Handler for the "click_buy_product" message and BuyProductId. The guard is set before the
    /// lookup so a second click during a purchase is refused, and an unknown ID resets it at once.
    /// </summary>
    void BuyClic(string name)
    {
        if(m_PurchaseInProgress == true)
        {
            Debug.Log("Please wait, purchasing ...");
            return;
        }

        m_PurchaseInProgress = true;

		var p = GetByName(name);
        if(p != null)
        {
			m_Controller.InitiatePurchase(p, "aDemoDeveloperPayload");
		}
        else
        {
            m_PurchaseInProgress = false;
        }
    }

    #endregion PurchasingOperations
}

/// <summary>
/// One catalogue entry: a store product ID, the amount granted, and the kind ProcessPurchase uses
/// to pick the reward.
/// </summary>
public class MyProduct
{
	public string Key = string.Empty;
	public int Value = 1;
	public ModuleTd2ProductType type;
}
