using UnityEngine;

/// <summary>
/// The shop, open for one product. A purchase goes to the store; when it is not paid the shop says
/// so and stays open, when it is paid the unlock events are raised and the shop closes.
/// </summary>
public class IapPopUp : BasePopUp
{
    public enum IapShopType
    {
        None,
        Full_Content,
        Full_Level,
        Full_Version
    }

    /// <summary>The open shop, null when none is open.</summary>
    public static IapPopUp Instance;

    public IapShopType shopType = IapShopType.Full_Version;
    public GameObject failTip;

    public static IapPopUp ShowShop(IapShopType type)
    {
        IapPopUp popup = Show<IapPopUp>("IapPopUp");
        popup.shopType = type;
        return popup;
    }

    private void Awake()
    {
        Instance = this;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnClickBuy()
    {
        UnlockManager.instance.Purchase(shopType, paid =>
        {
            if (paid)
            {
                Close();
            }
            else if (failTip != null)
            {
                failTip.SetActive(true);
            }
        });
    }
}
