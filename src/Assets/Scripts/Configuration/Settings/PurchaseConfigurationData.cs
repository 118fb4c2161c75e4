/*
 * Lists the purchasable products as a serialized array of ProductData, each with a product type, a
 * reference name and store ids.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

[CreateAssetMenu(menuName = "Settings/Purchasing")]
public class PurchaseConfigurationData : ScriptableObject
{
    [SerializeField]
    private ProductData[] _products;

    /// <summary>
    /// The array is handed out as an IEnumerable, so callers can enumerate it but do not get array
    /// access.
    /// </summary>
    public IEnumerable<ProductData> products { get { return _products; } }
}

[System.Serializable]
public class ProductData
{
    [SerializeField]
    private ProductType _productType;
    [SerializeField]
    private string _referenceName = string.Empty;
    [SerializeField]
    private string _iosProductId = string.Empty;
    [SerializeField]
    private string _androidProductId = string.Empty;

    public ProductType productType { get { return _productType; } }
    public string referenceName { get { return _referenceName; } }
    /// <summary>
    /// productId reads _androidProductId only, with no platform branch.
    /// </summary>
    public string productId { get { return _androidProductId; } }
}
