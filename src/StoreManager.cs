/*
 * Drives the crystal shop panel. It sets the title texts, forwards purchase buttons to Purchaser,
 * and shows the success dialogue that Purchaser triggers. It fills in prices once the store is
 * initialized.
 */
using TMPro;
using UnityEngine;

public class StoreManager : MonoBehaviour
{
    public TextMeshProUGUI titleLabel;
    public TextMeshProUGUI descLabel;
    public bool LoadForOutOfCrystals;
    public GameObject purchaseSuccessDialogue;
    public TextMeshProUGUI cost_500;
    public TextMeshProUGUI cost_2000;
    public TextMeshProUGUI cost_5000;

    private Purchaser purchaser;
    private bool currencyChanged;

    private void Awake()
    {
        // Needs an active object named Purchaser when the panel first wakes.
        purchaser = GameObject.Find("Purchaser").GetComponent<Purchaser>();
    }

    void OnEnable()
    {
        SetUpLabels();
        CheckForCurrencyLocalization();
    }

    void Update()
    {
        // Polls every frame until the first successful price fill; OnEnable still refreshes the
        // prices each time the panel is shown.
        if (!currencyChanged)
        {
            CheckForCurrencyLocalization();
        }
    }

    private void SetUpLabels()
    {
        if (!LoadForOutOfCrystals)
        {
            titleLabel.text = "CRYSTALS";
            descLabel.text = "USED FOR ABILITIES AND LIVES";
        } else
        {
            titleLabel.text = "BUY CRYSTALS";
            descLabel.text = "CRYSTAL SHOP";
        }
    }

    public void BuyLives(int index)
    {
        // The index follows Purchaser.BuyConsumable, so any of its five products can be bought
        // through here.
        purchaser.BuyConsumable(index);
    }

    public void SuccessDialogueIAP()
    {
        purchaseSuccessDialogue.SetActive(true);
    }

    private void CheckForCurrencyLocalization()
    {
        if (purchaser.IsInitialized())
        {
            // Each label reads as the currency code, a space, then the price number.
            string currency = purchaser.LocalizedCurrencyForProducts() + " ";

            cost_500.text = currency + purchaser.LocalizedPriceForProductID(Purchaser.kProductID50Crystals);
            cost_2000.text = currency + purchaser.LocalizedPriceForProductID(Purchaser.kProductID200Crystals);
            cost_5000.text = currency + purchaser.LocalizedPriceForProductID(Purchaser.kProductID500Crystals);
            currencyChanged = true;
        }
    }
}
