using UnityEngine.UI;

/// <summary>
/// Purchase popup for the game's content. Only the purchase plugin can unlock it; when it has,
/// "event_unlock_content" closes the popup and opens whatever waited for the content.
/// </summary>
public class IapPopUp : BasePopUp
{
    public static IapPopUp Instance;

    public Button btnBuy;
    public Button btnClose;

    void Awake()
    {
        Instance = this;
        btnBuy.onClick.AddListener(OnBuyClick);
        btnClose.onClick.AddListener(Close);
    }

    void OnBuyClick()
    {
        PluginManager.Instance.Purchase("unlock_all_content", (bought) =>
        {
            if (bought)
                Messenger.Broadcast("event_unlock_content");
        });
    }

    protected override void OnUnlockContents()
    {
        if (UnlockManager.instance.IsContentBought())
            Close();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Instance == this)
            Instance = null;
    }
}
