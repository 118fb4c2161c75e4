/*
 * Lays out the store's time skip cards and switches between them and the locked placeholders.
 * Setup creates one card per configured time skip entry under the container and then applies the
 * lock state. OnScreenEnter reapplies that state, while RefreshNotifications only updates each
 * card's affordability badge. The placeholders sit in the same container, so Clear removes the
 * created cards and leaves the placeholders in place.
 */
using System.Collections.Generic;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;

public class TimeSkipList : MonoBehaviour
{
    #region Editor Variables
    [SerializeField]
    GameObject _smallCardPrefab;
    [SerializeField]
    Transform _timeSkipCardContainer;
    [SerializeField]
    GameObject _timeSkipLockedDisplay;

    [SerializeField]
    GameObject _timeSkipLocked1Display;
    [SerializeField]
    GameObject _timeSkipLocked2Display;
    [SerializeField]
    GameObject _timeSkipLocked3Display;
    #endregion

    #region Private Variables
    /// <summary>
    /// Cards created by Setup; Setup appends to this list, so a second Setup without Clear in
    /// between adds a second set.
    /// </summary>
    private List<TimeSkipDisplay> _cards = new List<TimeSkipDisplay>();
    #endregion

    #region Public Functions
    public void Setup()
    {
        foreach(TimeSkipCardData timeSkipCardData in Singleton<DataManager>.instance.storeConfigurationData.timeSkipList)
        {
            TimeSkipDisplay card = Instantiate(_smallCardPrefab).GetComponent<TimeSkipDisplay>();
            card.Setup(timeSkipCardData);
            card.transform.SetParent(_timeSkipCardContainer, false);
            _cards.Add(card);
        }

        // Applies the lock state right away, so new cards do not stay visible while time skips are
        // locked.
        RefreshTimeSkipList();
    }

    public void OnScreenEnter()
    {
        RefreshTimeSkipList();
    }

    /// <summary>
    /// Rechecks affordability on every card, hidden ones included.
    /// </summary>
    public void RefreshNotifications()
    {
        for (int index = 0; index < _cards.Count; index++)
        {
            TimeSkipDisplay card = _cards[index];
            card.Refresh();
        }
    }

    /// <summary>
    /// Time skips are offered only while at least one automated business exists. In that case every
    /// placeholder is hidden and every card shown; with no automated business, the placeholders are
    /// shown and the cards hidden. Each placeholder is optional and is skipped when unassigned.
    /// </summary>
    public void RefreshTimeSkipList()
    {
        GridLayoutGroup grid = GetComponent<GridLayoutGroup>();

        var businesses = CoryManager.Instance.GetAutomatedBusinesses();
        if (businesses.Count > 0)
        {
            var paddedWidth = ScreenManager.instance.storeScreen.GetComponent<RectTransform>().rect.width -
                (grid.padding.left + grid.padding.right) * 3;
            var newCellSize = grid.cellSize;
            newCellSize.Set(paddedWidth, grid.cellSize.y);

            if (_timeSkipLockedDisplay != null)
            {
                _timeSkipLockedDisplay.SetActive(false);
            }
            if (_timeSkipLocked1Display != null)
            {
                _timeSkipLocked1Display.SetActive(false);
            }
            if (_timeSkipLocked2Display != null)
            {
                _timeSkipLocked2Display.SetActive(false);
            }
            if (_timeSkipLocked3Display != null)
            {
                _timeSkipLocked3Display.SetActive(false);
            }

            for (int index = 0; index < _cards.Count; index++)
            {
                TimeSkipDisplay card = _cards[index];
                card.gameObject.SetActive(true);
            }
        }
        else
        {
            var paddedWidth = ScreenManager.instance.storeScreen.GetComponent<RectTransform>().rect.width -
                (grid.padding.left + grid.padding.right);
            var newCellSize = grid.cellSize;
            newCellSize.Set(paddedWidth, grid.cellSize.y);

            if (_timeSkipLockedDisplay != null)
            {
                _timeSkipLockedDisplay.SetActive(true);
            }
            if (_timeSkipLocked1Display != null)
            {
                _timeSkipLocked1Display.SetActive(true);
            }
            if (_timeSkipLocked2Display != null)
            {
                _timeSkipLocked2Display.SetActive(true);
            }
            if (_timeSkipLocked3Display != null)
            {
                _timeSkipLocked3Display.SetActive(true);
            }

            for (int index = 0; index < _cards.Count; index++)
            {
                TimeSkipDisplay card = _cards[index];
                card.gameObject.SetActive(false);
            }
        }
    }

    public void Clear()
    {
        // Walks the children from last to first because detaching a child shifts the indices of
        // the children after it; walking forward would skip every other child.
        for (int index = _timeSkipCardContainer.childCount - 1; index >= 0; index--)
        {
            GameObject go = _timeSkipCardContainer.GetChild(index).gameObject;
            if (go != _timeSkipLockedDisplay && go != _timeSkipLocked1Display &&
                go != _timeSkipLocked2Display && go != _timeSkipLocked3Display)
            {
                // Detached before Destroy because Destroy is deferred to the end of the frame;
                // this way the container no longer holds the cards once Clear returns.
                go.transform.SetParent(null);
                GameObject.Destroy(go);
            }
        }

        _cards.Clear();
    }
    #endregion
}
