// Stands in for the in-app purchase and ads plugin: nothing is ever bought; ads are only recorded.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginManager
{
    public static PluginManager Instance { get; } = new PluginManager();
    public AdsPlugin adsPlugin { get; } = new AdsPlugin();
    public bool IsAdRemovedByIAP { get; private set; }
    public bool IsContentBought { get; private set; }

    public void Purchase(string productId, Action<bool> done)
    {
        Driver.Print("[purchase] " + productId + " not bought");
        done?.Invoke(false);
    }

    public void SetPurchasedForTest(bool adRemoved, bool contentBought)
    {
        IsAdRemovedByIAP = adRemoved;
        IsContentBought = contentBought;
    }

    internal void Reset()
    {
        SetPurchasedForTest(false, false);
        adsPlugin.Shown.Clear();
    }

    public class AdsPlugin
    {
        public List<int> Shown { get; } = new List<int>();

        public void ShowAd(int id)
        {
            Shown.Add(id);
            Driver.Print("[ad] show " + id);
        }
    }
}
