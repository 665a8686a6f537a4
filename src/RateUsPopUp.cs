/*
 * A popup whose rate button records the rating through SetRateused and closes; the close button
 * only closes.
 */
using UnityEngine.UI;

public class RateUsPopUp : BasePopUp
{
    public Button btnRate;
    public Button btnClose;

    void Awake()
    {
        btnRate.onClick.AddListener(OnRateClick);
        btnClose.onClick.AddListener(Close);
    }

    void OnRateClick()
    {
        UnlockManager.instance.SetRateused();
        Close();
    }
}
