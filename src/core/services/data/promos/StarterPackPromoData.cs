/*
 * Timed promo asset that adds one season index, exposed through a read-only property.
 */
using UnityEngine;
using SoltaVex.Core;

[CreateAssetMenu(menuName = "Promos/Starter Pack Promo Data")]
public class StarterPackPromoData : TimedPromoData
{
    [Tooltip("Zero-based season index")]
    [SerializeField] private int _availableSeason = 0;

    public int availableSeason { get { return _availableSeason; } }
}
