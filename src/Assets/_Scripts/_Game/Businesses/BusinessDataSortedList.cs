/*
 * Holds an ordered list of weak references to business data assets, with a coroutine that loads
 * them one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core.Extensions;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.ThirdParty.TaskManager;
using UnityEngine;

[CreateAssetMenu]
public class BusinessDataSortedList : ScriptableObject
{
    [SerializeField] [SoltaVex.Core.WeakReference] List<AssetReferenceBusinessData> _businessData = new List<AssetReferenceBusinessData>();
    /// <summary>
    /// Builds a new list from the current asset of each reference on every read, keeping the
    /// serialized order.
    /// </summary>
    public List<BusinessData> businessData => _businessData.ConvertAll(data => data.asset);

    public Coroutine Preload() => TaskManager.CreateTask(PreloadCoroutine()).Start();

    /// <summary>
    /// Each load completes before the next one starts.
    /// </summary>
    private IEnumerator PreloadCoroutine()
    {
        foreach (AssetReferenceBusinessData businessData in _businessData)
        {
            yield return businessData.LoadAsyncCoroutine(null);
        }
    }
}
