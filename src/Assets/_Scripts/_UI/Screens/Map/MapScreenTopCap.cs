/*
 * Sets the top cap image: the oil-refinery sprite when the last business is the refinery, and the
 * junkyard sprite otherwise. An empty list throws on the index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapScreenTopCap : MonoBehaviour
{
    [SerializeField] Sprite _junkYard;
    [SerializeField] Sprite _withOilRefinery;
    [SerializeField] GameObject _topCap;
    [SerializeField, SoltaVex.Core.WeakReference] AssetReferenceBusinessData _oilRefineryBusinessData;

    public void Setup(List<BusinessData> businessData)
    {
        if (businessData[businessData.Count - 1] == _oilRefineryBusinessData.asset)
        {
            _topCap.GetComponent<Image>().sprite = _withOilRefinery;
            return;
        }
        _topCap.GetComponent<Image>().sprite = _junkYard;
    }
}
