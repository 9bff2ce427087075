using UnityEngine;

/// <summary>
/// The power-up panel. With too few crystals it closes and opens the level's crystal store.
/// </summary>
public class AbilitiesPanel : MonoBehaviour
{
    public GameObject storePanel;

    public void ShowShopPanel()
    {
        GetComponent<Animator>().SetTrigger("Exit");

        // The flag is set before SetActive, so it is in place when the store's OnEnable runs.
        storePanel.GetComponent<Animator>().Play("Enter_StorePanel", -1, 0f);
        storePanel.GetComponent<StoreManager>().LoadForOutOfCrystals = true;
        storePanel.SetActive(true);
    }
}
