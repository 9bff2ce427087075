/*
 * Wraps Unity IAP for five consumable products: it registers them with the store, starts purchases
 * from a UI index, and applies the purchased goods when the store calls back. The store handles
 * live in static fields, so initialization happens once per run and later instances reuse it.
 * Control runs Start → InitializePurchasing → UnityPurchasing.Initialize, which answers through
 * OnInitialized or OnInitializeFailed. After that, BuyConsumable → BuyProductID → InitiatePurchase
 * is answered by ProcessPurchase or OnPurchaseFailed. ProcessPurchase edits StatsManager's static
 * counters, saves through DataManager, and finds scene objects by name to close panels and show a
 * success dialogue.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class Purchaser : MonoBehaviour, IStoreListener
{
    private static Purchaser _instance;
    /// <summary>
    /// Set only in OnInitialized and null until then; being static, it outlives this object, so
    /// Start can skip initializing again.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    /// <summary>
    /// Not readonly because Start rewrites four of these on iPhone before they are registered;
    /// StoreManager also reads the crystal ones to look up prices.
    /// </summary>
    public static string kProductID50Crystals = "tae.consumables.500.Crystals";
    public static string kProductID200Crystals = "tae.consumables.2000.Crystals";
    public static string kProductID500Crystals = "tae.consumables.5000.Crystals";
    public static string kProductIDLives = "tae.consumables.MaxLives";
    public static string kProductIDStarterPurchase = "tae.consumables.StarterPurchase";

    /// <summary>
    /// Inspector references that ProcessPurchase uses to save progress and to choose which success
    /// dialogue to show.
    /// </summary>
    public DataManager dataManager;
    public LevelManager levelManager;

    private void Awake()
    {
        // The first Purchaser to wake is kept; any later copy destroys its own GameObject.
        if (!_instance)
        {
            _instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        // On IPhonePlayer four identifiers switch to all-lowercase spellings, and the starter
        // identifier is left as is. This must run before InitializePurchasing, because AddProduct
        // reads the fields then. The fields are static, so the change also holds for the later
        // lookups in BuyProductID, ProcessPurchase and StoreManager.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            kProductID50Crystals = "tae.consumables.500.crystals";
            kProductID200Crystals = "tae.consumables.2000.crystals";
            kProductID500Crystals = "tae.consumables.5000.crystals";
            kProductIDLives = "tae.consumables.maxlives";
        }

        // Skipped when an earlier instance has already stored the shared controller.
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // Both handles are set only on success, so this guard passes until OnInitialized has run.
        if (IsInitialized())
        {
            return;
        }

        // Every product is registered as Consumable, so each can be bought again after it is used.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(kProductIDLives, ProductType.Consumable);
        builder.AddProduct(kProductID50Crystals, ProductType.Consumable);
        builder.AddProduct(kProductID200Crystals, ProductType.Consumable);
        builder.AddProduct(kProductID500Crystals, ProductType.Consumable);
        builder.AddProduct(kProductIDStarterPurchase, ProductType.Consumable);

        // Asynchronous: the result arrives later through OnInitialized or OnInitializeFailed on
        // this object.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // True only after OnInitialized has stored both handles; a failed initialization leaves
        // both null.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(int index)
    {
        // Maps a button index to a product: 0 is lives, 1 to 3 are the crystal packs in rising
        // size, and 4 is the starter purchase. Any other index does nothing.
        if (index == 0)
        {
            BuyProductID(kProductIDLives);

        } else if (index == 1)
        {
            BuyProductID(kProductID50Crystals);

        } else if (index == 2)
        {
            BuyProductID(kProductID200Crystals);

        } else if (index == 3)
        {
            BuyProductID(kProductID500Crystals);
        }
        else if (index == 4)
        {
            BuyProductID(kProductIDStarterPurchase);
        }
    }

    void BuyProductID(string productId)
    {
        // Fails with only a log when the store is not ready or the product is unknown or
        // unavailable; the caller gets no result.
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                // Starts the store's purchase flow; the outcome comes back through ProcessPurchase
                // or OnPurchaseFailed, not here.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // Restoring is attempted only on IPhonePlayer and OSXPlayer, through the Apple extension;
        // other platforms just log.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The callback only reports whether the restore ran; any restored transactions arrive
            // one by one at ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result +
                    ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Storing both handles makes IsInitialized true, which enables buying, price lookups and
        // restore.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // No retry happens; the handles stay null, so later buy and restore calls log a failure.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    /// <summary>
    /// Called by the store for each completed or restored transaction. Each branch compares the id
    /// ordinally, so case must match exactly; it then credits StatsManager, saves, and updates
    /// whichever UI is open. Every path, including an unrecognized id, returns Complete, so the
    /// store treats the transaction as finished.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (string.Equals(args.purchasedProduct.definition.id, kProductIDLives, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // Adds MAX_LIVES on top of the current lives, e.g. 3 becomes 23. StatsManager
            // regenerates lives only while LIVES is below MAX_LIVES, so its timer stays idle until
            // the extra lives are spent.
            StatsManager.LIVES += StatsManager.MAX_LIVES;
            dataManager.Save();

            // GameObject.Find returns only active objects, so this chain works out which screen is
            // showing. With a StageManager present, the in-stage out-of-lives panel is hidden and
            // the replay button is reset; otherwise the first open lives panel found is closed.
            if (GameObject.Find("StageManager")) {
                GameObject.Find("OutOfLives").SetActive(false);
                GameOverScene gameOver = GameObject.Find("GameOverPanel").GetComponent<GameOverScene>();
                gameOver.ResetReplayButton();
            }
            else if (GameObject.Find("BuyLivesPanel"))
            {
                GameObject.Find("BuyLivesPanel").SetActive(false);
            }
            else if (GameObject.Find("OutOfLives"))
            {
                GameObject.Find("OutOfLives").SetActive(false);
            }

            // Level 0 shows the success dialogue through UIManager and any other level through the
            // StorePanel's StoreManager; each is skipped when its object is not active. Every
            // product branch repeats this choice.
            if (levelManager.CurrentLevel() == 0)
            {
                if (GameObject.Find("UIManager"))
                {
                    GameObject.Find("UIManager").GetComponent<UIManager>().SuccessDialogueIAP();
                }
            }
            else
            {
                if (GameObject.Find("StorePanel"))
                {
                    GameObject.Find("StorePanel").GetComponent<StoreManager>().SuccessDialogueIAP();
                }
            }
        }

        else if (string.Equals(args.purchasedProduct.definition.id, kProductID50Crystals, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // This product grants 500 crystals; the next two grant 2000 and 5000.
            StatsManager.CRYSTALS += 500;
            dataManager.Save();

            if (levelManager.CurrentLevel() == 0)
            {
                if (GameObject.Find("UIManager"))
                {
                    GameObject.Find("UIManager").GetComponent<UIManager>().SuccessDialogueIAP();
                }
            }
            else
            {
                if (GameObject.Find("StorePanel"))
                {
                    GameObject.Find("StorePanel").GetComponent<StoreManager>().SuccessDialogueIAP();
                }
            }
        }

        else if (string.Equals(args.purchasedProduct.definition.id, kProductID200Crystals, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            StatsManager.CRYSTALS += 2000;
            dataManager.Save();

            if (levelManager.CurrentLevel() == 0)
            {
                if (GameObject.Find("UIManager"))
                {
                    GameObject.Find("UIManager").GetComponent<UIManager>().SuccessDialogueIAP();
                }
            }
            else
            {
                if (GameObject.Find("StorePanel"))
                {
                    GameObject.Find("StorePanel").GetComponent<StoreManager>().SuccessDialogueIAP();
                }
            }
        }

        else if (string.Equals(args.purchasedProduct.definition.id, kProductID500Crystals, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            StatsManager.CRYSTALS += 5000;
            Debug.Log("Bought 500");
            dataManager.Save();

            if (levelManager.CurrentLevel() == 0)
            {
                if (GameObject.Find("UIManager"))
                {
                    GameObject.Find("UIManager").GetComponent<UIManager>().SuccessDialogueIAP();
                }
            }
            else
            {
                if (GameObject.Find("StorePanel"))
                {
                    GameObject.Find("StorePanel").GetComponent<StoreManager>().SuccessDialogueIAP();
                }
            }
        }

        else if (string.Equals(args.purchasedProduct.definition.id, kProductIDStarterPurchase, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

            // The starter purchase only sets the STARTER_PROMO flag; no crystals or lives are
            // added here.
            StatsManager.STARTER_PROMO = true;
            dataManager.Save();

            // The panel must be active for Find to return it.
            GameObject starterPurchasePanel = GameObject.Find("StarterPurchasePanel");
            starterPurchasePanel.SetActive(false);

            if (levelManager.CurrentLevel() == 0)
            {
                if (GameObject.Find("UIManager"))
                {
                    GameObject.Find("UIManager").GetComponent<UIManager>().SuccessDialogueIAP();
                }
            }
            else
            {
                if (GameObject.Find("StorePanel"))
                {
                    GameObject.Find("StorePanel").GetComponent<StoreManager>().SuccessDialogueIAP();
                }
            }
        }

        else
        {
            // Unknown ids grant nothing but still reach the Complete return below.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // Logs the store-specific id, which can differ from the product id used elsewhere in this
        // class.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }

    public string LocalizedPriceForProductID(string productID)
    {
        // Needs an initialized store and a registered id, which is why StoreManager checks
        // IsInitialized first. Returns the price number as text, without the currency.
        return m_StoreController.products.WithID(productID).metadata.localizedPrice.ToString();
    }

    public string LocalizedCurrencyForProducts()
    {
        // The currency code is read from one crystal product only, and StoreManager uses it for
        // all three packs.
        return m_StoreController.products.WithID(kProductID50Crystals).metadata.isoCurrencyCode;
    }
}
