/*
 * Plays title and description presentations one at a time on a single ItemPresentation, queueing
 * requests that arrive while one is playing. AddPresentation appends an entry and tries to start
 * it. The _activatePresentation flag blocks further starts until the item's animation-complete
 * event clears it and pulls the next entry. Initialize must run first to subscribe that event;
 * without it, the flag stays set after the first presentation.
 */
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Services.Debugging;

public class ItemPresentationController : MonoBehaviour
{
    private class ItemPresentationEntry
    {
        public string title;
        public string description;

        public ItemPresentationEntry(string title, string description)
        {
            this.title = title;
            this.description = description;
        }
    }

    private static ItemPresentationController _instance;

    public static ItemPresentationController instance
    {
        get
        {
            // Caches the first controller found in the scene and searches again only while the
            // cache is null.
            if (_instance == null)
                _instance = FindObjectOfType(typeof(ItemPresentationController)) as ItemPresentationController;
            return _instance;
        }

    }

    [SerializeField] ItemPresentation _item = null;

    List<ItemPresentationEntry> _itemQueue = new List<ItemPresentationEntry>();

    /// <summary>
    /// True from when a presentation starts until its animation reports completion.
    /// </summary>
    bool _activatePresentation;

    public void Initialize()
    {
        Reset();
        _item.onAnimationComplete += HandleAnimationComplete;
    }

    public void Reset()
    {
        _item.gameObject.SetActive(false);
    }

    public void AddPresentation(string title, string description)
    {
        _itemQueue.Add(new ItemPresentationEntry(title, description));
        StartNextPresentation();
    }

    void StartNextPresentation()
    {
        if (!_activatePresentation && _itemQueue.Count > 0)
        {
            // The queue is first in, first out: if A and B are added while idle, A shows first and
            // B follows when A's animation ends.
            ItemPresentationEntry entry = _itemQueue[0];
            _itemQueue.RemoveAt(0);

            ShowPresentation(entry);
            _activatePresentation = true;
        }
    }

    private void HandleAnimationComplete(ItemPresentation item)
    {
        _activatePresentation = false;
        StartNextPresentation();
    }

    private void ShowPresentation(ItemPresentationEntry entry)
    {
        if (_item != null)
        {
            _item.gameObject.SetActive(true);
            _item.SetDescription(entry.description);
            _item.SetTitle(entry.title);

            Animator animationComponent = _item.gameObject.GetComponent<Animator>();
            animationComponent.SetTrigger("NewUnlockTransition");
        }
        else
        {
            SoltaVex.Services.Debugging.Debug.LogError("Item field must be set in Unity's editor");
        }
    }

}
