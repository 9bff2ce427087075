/*
 * Decides at scene start which discount offer to show and routes its buy buttons to the Purchaser
 * component. When the StatsManager STARTER_PROMO flag is false and GameSparks is connected, it
 * shows the starter panel. When the flag is true and connected, it sends a cloud event; only if
 * the reply reports an eligible promo is the promo panel shown and filled for one of four offer
 * types. Purchases go through the Purchaser found in Awake: the starter pack is consumable 4, and
 * promo index n is consumable n + 4.
 */
using UnityEngine;
using UnityEngine.UI;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.Api.Responses;

public class PromotionalPurchaseManager : MonoBehaviour {
    private Purchaser purchaser;
    public GameObject canvas;
    public GameObject StarterPromoPanel;
    public GameObject PromoPanel;
    public Sprite ShieldSprite;
    public Sprite SlowTimeSprite;
    public Sprite EnergySprite;
    public Sprite BundleSprite;

    void Awake()
    {
        // Awake runs before Start, so purchaser is set before any buy button can fire. If no
        // object named "Purchaser" exists, Find returns null and GetComponent throws here.
        purchaser = GameObject.Find("Purchaser").GetComponent<Purchaser>();
    }

    // Start is called before the first frame update
    void Start() {
        // When offline, neither panel is shown, because both branches also require CONNECTED.
        if (!StatsManager.STARTER_PROMO) {
            if (GameSparksManager.CONNECTED) {
                //SHOW STARTER PROMO
                StarterPromoPanel.SetActive(true);
            }
        }

        if (StatsManager.STARTER_PROMO)
        {
            if (GameSparksManager.CONNECTED) {
                LogEventRequest request = new LogEventRequest(); //Cloud code script to check if they are eligible for a promotion
                request.SetEventKey("PROMO_IAP");
                // The callback runs when the server replies, after Start has returned, so the
                // promo panel can appear a moment after the scene loads.
                request.Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        GSData data = response.ScriptData;
                        bool GOT_PROMO = (bool)data.GetBoolean("GOT_PROMO");
                        if (GOT_PROMO)
                        {
                            //SHOW PROMOTIONAL PANEL

                            int promoIndex = (int)data.GetInt("TYPE_INDEX"); //get a promo he is eligible for
                            PromoPanel.SetActive(true);

                            // The labelled elements looked up by name below must sit under child
                            // index 1 of PromoPanel, and their names must match exactly. Otherwise
                            // Find returns null and the following GetComponent call throws.
                            GameObject panelToUse = PromoPanel.transform.GetChild(1).gameObject;

                            Image powerUpImage = panelToUse.transform.Find("Image").GetComponent<Image>();
                            Text discountText = panelToUse.transform.Find("DiscountPercentage").GetComponent<Text>();
                            Text usualPrice = panelToUse.transform.Find("Usual Price").GetComponent<Text>();
                            Text desc = panelToUse.transform.Find("Desc").GetComponent<Text>();
                            Button buyButton = panelToUse.transform.Find("Buy").GetComponent<Button>();
                            // The lambda captures promoIndex. For example, a TYPE_INDEX of 2 makes
                            // a click call BuyPromo(2), which buys consumable 6.
                            buyButton.onClick.AddListener(() => { BuyPromo(promoIndex); });
                            Text priceText = buyButton.transform.GetChild(0).GetComponent<Text>();


                            // An index outside 1–4 matches no branch, so the panel stays active
                            // with whatever text and sprite it already had.
                            if (promoIndex == 1) //1 - energy
                            {
                                //setup UI
                                powerUpImage.sprite = EnergySprite;
                                powerUpImage.SetNativeSize();

                                discountText.text = "50% OFF!";
                                usualPrice.text = "U.P $1.99";
                                desc.text = "x5 ENERGY BOOSTER";
                                priceText.text = "$0.99";

                            }
                            else if(promoIndex == 2)
                            {
                                //setup UI
                                powerUpImage.sprite = SlowTimeSprite;
                                powerUpImage.SetNativeSize();

                                discountText.text = "50% OFF!";
                                usualPrice.text = "U.P $1.99";
                                desc.text = "x5 TIME CRYSTALS";
                                priceText.text = "$0.99";
                                
                            }
                            else if(promoIndex == 3)
                            {
                                //setup UI
                                powerUpImage.sprite = ShieldSprite;
                                powerUpImage.SetNativeSize();

                                discountText.text = "50% OFF!";
                                usualPrice.text = "U.P $1.99";
                                desc.text = "x5 SHIELD";
                                priceText.text = "$0.99";

                            }
                            else if(promoIndex == 4)        //out of the 3 powerups combined. up price stays same, new discounted price for bundle is 2.99
                            {
                                //setup UI
                                powerUpImage.sprite = BundleSprite;
                                powerUpImage.SetNativeSize();

                                discountText.text = "50% OFF!";
                                usualPrice.text = "U.P $5.97";
                                desc.text = "x5 ALL POWER-UPS";
                                priceText.text = "$2.99";

                            }

                        }
                        else
                        {
                            Debug.Log("SUCCESS! NO PROMO");
                        }
                    }
                    else
                    {
                        Debug.Log("Error in getting promotional data");
                        Debug.Log(response.JSONString);
                    }
                });
            }

        }


        

    }

    /// <summary>
    /// Consumable 4 is the starter pack, which is why BuyPromo offsets promo indexes by 4 to keep
    /// them from clashing.
    /// </summary>
    public void BuyStarterPromo()
    {
        //BUYS A STARTER PACK PROMO (:
        purchaser.BuyConsumable(4);
    }

    public void BuyPromo(int index)
    {
        // Maps promo index 1–4 onto consumables 5–8: energy 5, time crystals 6, shield 7, bundle
        // 8.
        purchaser.BuyConsumable(index + 4);
    }

}
