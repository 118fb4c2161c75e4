/*
 * Asset that holds a card's display name, icon and type; the icon is read from the weak asset
 * reference each time the icon property is used.
 */
using SoltaVex.Core.Extensions;
using UnityEngine;

[CreateAssetMenu]
public class CardData : ScriptableObject, ICardDisplayData
{
	public string displayName => _displayName;
	public Sprite icon => _iconAssetReference.asset;
	public CardType cardType => _cardType;

	[SerializeField] private string _displayName;
	[SerializeField] [SoltaVex.Core.WeakReference] private AssetReferenceSprite _iconAssetReference;
	[SerializeField] private CardType _cardType;
}
