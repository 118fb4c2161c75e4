/*
 * Turns a UI toggle into a tab whose selected overlay follows the toggle state and whose badge
 * reflects BadgeNotificationService. Initialize hides the badge, subscribes to affordability
 * changes and sets a check only for Unlock tabs; other tabs get no check, so their badge stays
 * hidden. Enabling the tab or an affordability change re-runs the check.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Tab : Toggle
{
    public enum TabType { None, Jail, AutoBiz, Unlock, CashUpgrades, CoinUpgrades }
    public TabType                tabType;
    public Image                  notificationImage;
    public GameObject             selectedState;
    private Func<bool>            _checkFunc;

    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(HandleValueChanged);
    }

    ~Tab()
    {
        onValueChanged.RemoveListener(HandleValueChanged);
    }

    public void Initialize()
    {
        notificationImage.enabled = false;
        BadgeNotificationService.instance.OnAffordableItemChanged += AffordableItemChanged;

        switch (tabType)
        {
        case TabType.Unlock:
            _checkFunc = CheckBreakpoints;
            break;
        }

        // Syncs the overlay with the current toggle state, since no value-changed event fires for
        // the starting state.
        HandleValueChanged(isOn);
    }

    private void HandleValueChanged(bool toggleIsOn)
    {
        if (selectedState != null)
        {
            selectedState.GetComponent<CanvasGroup>().alpha = toggleIsOn ? 1 : 0;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Check();
    }

    private void Check()
    {
        // Leaves the badge as it is until the service exists and reports itself initialized.
        if (BadgeNotificationService.instance != null && BadgeNotificationService.instance.isInitialized && _checkFunc != null)
        {
            notificationImage.enabled = _checkFunc();
        }
    }

    private bool CheckBreakpoints()
    {
        return BadgeNotificationService.instance.HasBreakpoints;
    }

    private void AffordableItemChanged()
    {
        Check();
    }
}
