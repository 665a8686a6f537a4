// Stands in for the ads plugin's interstitial manager: showing an ad is only counted and traced.
using UnityEngine;

public class AdsManager
{
    public static AdsManager Instance { get; } = new AdsManager();
    public int Shown { get; internal set; }

    public void ShowInterstitialWithLoading()
    {
        Shown++;
        Driver.Print("[ad] interstitial");
    }
}
