/*
 * A popup offered when the player runs out of lives, with two ways to buy more: a real-money
 * consumable purchase through the purchaser, or spending 300 crystals. Awake finds its
 * collaborators by GameObject name. Update polls each frame until the purchaser is initialized,
 * then writes the localized price into the cost label once. When the player has too few crystals,
 * the panel sends them to a crystal store: the UIManager's store on level 0, or the in-level store
 * panel on other levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class OutOfLivesPanel : MonoBehaviour {

    private LevelManager levelManager;
    private Purchaser purchaser;
    private DataManager dataManager;
    private StageManager stageManager;

    public GameObject storePanel;
    public Text cost;

    private bool currencyChanged;
    
    private void Awake()
    {
        levelManager = GameObject.Find("Level Manager").GetComponent<LevelManager>();
        purchaser = GameObject.Find("Purchaser").GetComponent<Purchaser>();
        dataManager = GameObject.Find("DataManager").GetComponent<DataManager>();

        // The stage manager is only looked up on levels above 0; on level 0 the field stays null.
        if(levelManager.CurrentLevel() > 0)
        {
            stageManager = GameObject.Find("StageManager").GetComponent<StageManager>();
        }
    }

    void OnEnable()
    {
        GetComponent<Animator>().Play("PopIn_PopUpPanel", -1, 0f);
    }

    // Update is called once per frame
    void Update ()
    {
        // Once the price has been written, the flag stops the label from being rebuilt every
        // frame.
        if(!currencyChanged)
        {
            CheckForCurrencyLocalization();
        }
    }

    public void BuyLives()
    {
        purchaser.BuyConsumable(0);
    }

    public void BuyLivesWithCrystals()
    {
        // Check if user has enough crystals
        if(StatsManager.CRYSTALS >= 300)
        {
            // Lives are added rather than set, so any remaining lives are kept. For example, 2
            // lives with MAX_LIVES of 5 gives 7.
            StatsManager.LIVES += StatsManager.MAX_LIVES;
            StatsManager.CRYSTALS -= 300;

            // Saving comes after both values change, so the saved data holds the new lives and the
            // lower crystal count together.
            dataManager.Save();

            GetComponent<Animator>().Play("PopOut_PopUpPanel", -1, 0f);

            if (levelManager.CurrentLevel() == 0)
            {
                GameObject.Find("UIManager").GetComponent<UIManager>().SuccessDialogueIAP();
            }
        }
        else
        {
            if (levelManager.CurrentLevel() == 0)
            {
                GameObject.Find("UIManager").GetComponent<UIManager>().ShowCrystalStore(true);
            }
            else
            {
                storePanel.GetComponent<Animator>().Play("Enter_StorePanel", -1, 0f);
                // The flag is set before the panel is activated, so it is already in place when
                // the panel's own enable callbacks run.
                storePanel.GetComponent<StoreManager>().LoadForOutOfCrystals = true;
                storePanel.SetActive(true);
            }
        }
    }

    private void CheckForCurrencyLocalization()
    {
        if(purchaser.IsInitialized())
        {
            string currency =  purchaser.LocalizedCurrencyForProducts() + " ";
            // The label reads as the currency string, then a space, then the localized price of
            // the MaxLives product.
            cost.text = currency + purchaser.LocalizedPriceForProductID("tae.consumables.MaxLives");

            currencyChanged = true;
        }
    }
}
