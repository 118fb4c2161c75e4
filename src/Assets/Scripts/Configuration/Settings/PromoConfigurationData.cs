/*
 * Keeps a list of promo data references, finds an entry by reference name or by exact type and
 * predicate, and returns a coroutine that loads the references one after another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.ThirdParty.TaskManager;
using System.Collections;

[CreateAssetMenu(menuName = "Settings/Promos")]
public class PromoConfigurationData : ScriptableObject
{
    [WeakReference]
    [SerializeField]
    private List<AssetReferencePromoData> _promoData = new List<AssetReferencePromoData>();

    public PromoData GetPromoData(string referenceName)
    {
        // Entries with no asset are skipped; the first name match wins, and null comes back when
        // none matches.
        var data = _promoData.Find((match) => match.asset != null && match.asset.referenceName == referenceName);

        return data != null ? data.asset : null;
    }

    public T GetPromoData<T>(string referenceName)
        where T : PromoData
    {
        return GetPromoData<T>(match => match.referenceName == referenceName);
    }

    public T GetPromoData<T>(Predicate<T> predicate)
        where T : PromoData
    {
        // Compares exact runtime types, so a subclass of T does not count as a match.
        var promoDatas = _promoData.FindAll(match => match.asset != null && match.asset.GetType() == typeof(T));
        var promoData = promoDatas.Find(match => predicate(match.asset as T));
            
        return promoData != null ? promoData.asset as T : null;
    }

    public Coroutine PreloadAssets()
    {
        return TaskManager.CreateTask(PreloadAssetsCoroutine()).Start();
    }

    private IEnumerator PreloadAssetsCoroutine()
    {
        foreach(var promoData in _promoData)
        {
            // Yielding the task makes each load finish before the next starts.
            yield return TaskManager.CreateTask(promoData.LoadAsyncCoroutine()).Start();
        }
    }
}
