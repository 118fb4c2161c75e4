/*
 * Animates one loot item. It is spawned under the HUD, kicked out with a random impulse, and then
 * pulled toward its target's rect until it arrives or time runs out. After that it reports
 * collection and recycles itself. InvokeOnCollected fires DidCollect and the owner's callback at
 * most once, whether the item arrived, was forced down by its owner, or was disabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex;

public class LootItemDisplay:MonoBehaviour
{
    private static GameObject _itemDisplayPrefab;

    [SerializeField]
    private Image _spriteImage;

    [SerializeField]
    private float _explodeTime = 0.2f;

    [SerializeField]
    private float _maxSecondsToDrain = 3.0f;

    [SerializeField]
    private float _explodeStrength = 1f;

    [SerializeField]
    [Range(0f, 1f)]
    private float _explodeDampening = 0.5f;

    [SerializeField]
    private float _drainStrength = 30f;

    [SerializeField]
    private Rigidbody2D _rigidbody;

    private Coroutine _collectionCoroutine;

    private bool _collided;
    private Action _onCollected;
    private ILootTarget _target;

    internal static LootItemDisplay SpawnLootItem(Sprite sprite, Vector3 startWorldPosition, ILootTarget target, Action onCollected)
    {
        // The prefab is read from configuration on the first call and cached for every later
        // spawn.
        _itemDisplayPrefab = _itemDisplayPrefab ?? Singleton<DataManager>.instance.lootConfigurationData.lootItemPrefab;
        var spawned = _itemDisplayPrefab.Spawn(LootHudManager.instance.transform, startWorldPosition).GetComponent<LootItemDisplay>();
        spawned.transform.localScale = Vector3.one;
        spawned.transform.position = startWorldPosition;
        spawned._spriteImage.sprite = sprite;
        spawned._spriteImage.SetNativeSize();
        spawned._onCollected = onCollected;
        // The handle lets OnDisable tell whether the item is still in flight.
        spawned._collectionCoroutine = spawned.StartCoroutine(spawned.FireAndCollect(target));
        return spawned;
    }

    public void InvokeOnCollected()
    {
        // Both references are cleared before they are used, so any later call does nothing and the
        // loot is never credited twice.
        var target = _target;
        var onCollected = _onCollected;
        _target = null;
        _onCollected = null;
        if (target != null)
        {
            target.DidCollect();
        }
        if (onCollected != null)
        {
            onCollected();
        }
    }

    private IEnumerator FireAndCollect(ILootTarget target)
    {
        _target = target;
        _target.OnCollectableItemSpawned();

        // The vertical part of the impulse lies between 0 and twice _explodeStrength, so items
        // burst upward, while the horizontal part stays within plus or minus _explodeStrength.
        _rigidbody.AddForce(Vector2.up * _explodeStrength + UnityEngine.Random.insideUnitCircle * _explodeStrength, ForceMode2D.Impulse);
        var t = 0f;
        var endOfFrame = new WaitForEndOfFrame();
        var fixedUpdate = new WaitForFixedUpdate();
        while (t < _explodeTime)
        {
            t += Time.deltaTime;
            yield return endOfFrame;
        }
        // With the default 0.5 dampening, the velocity is halved once the burst ends.
        _rigidbody.velocity = _rigidbody.velocity * _explodeDampening;

        t = 0f;
        // The rect is read once, so the item homes on where the target was at this moment.
        var targetRect = _target.GetLootTargetWorldRect();
        _collided = false;
        while (_collided == false && t < _maxSecondsToDrain)
        {
            var force = targetRect.center - (Vector2)transform.position;
            // Dividing by the distance keeps the pull at a constant _drainStrength, whatever the
            // distance.
            _rigidbody.AddForce(force * (_drainStrength / force.magnitude));
            t += Time.deltaTime;
            // The arrival test below uses the offset measured before this step: a squared distance
            // under 0.5 is about 0.71 world units. After _maxSecondsToDrain the item is collected
            // anyway.
            yield return fixedUpdate;
            // close enough
            if (force.sqrMagnitude < 0.5f)
            {
                _collided = true;
            }
        }
        
        // This is cleared first so that a later OnDisable neither stops this coroutine nor
        // collects the item again.
        _collectionCoroutine = null;
        InvokeOnCollected();
        this.gameObject.Recycle();
    }

    private void OnDisable()
    {
        // An item disabled mid-flight is collected at once, so its loot is credited and the owning
        // explosion's wait can end.
        if (_collectionCoroutine != null)
        {
            StopCoroutine(_collectionCoroutine);
            _collectionCoroutine = null;
            InvokeOnCollected();
        }
    }
}
