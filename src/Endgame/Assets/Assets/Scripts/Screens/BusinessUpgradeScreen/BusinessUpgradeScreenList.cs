/*
 * Keeps the upgrade callback passed to Initialize, then hands the data, panel prefab and scroll
 * flag to ListBase to build the list; item visibility is passed on to the base handler.
 */
using SoltaVex.Core;
using System;
using System.Collections.Generic;
using Endgame;
using UnityEngine.UI;
using UnityEngine;

public class BusinessUpgradeScreenList : ListBase {
  private Action<Business> _upgradePurchaseCallback;
  public void Initialize<T>(Action<Business>             upgradePurchaseCallback, 
                            IEnumerable<T>               data, 
                            GameObject                   panelPrefab, 
                            bool                         maintainScrollPosition) {

    // The callback is stored before the base initialization, so it is already set for any work the
    // base does while building items.
    _upgradePurchaseCallback = upgradePurchaseCallback;
    base.Initialize(data, panelPrefab, maintainScrollPosition);
  }

  protected override void OnItemBecameVisible(Endgame.ListViewItem item) {
    ListViewItemButtonBase button = item.ItemButtonInHierarchy as ListViewItemButtonBase;
    ListPanelItemBase      panel  = button.listItem;
    
    base.OnItemBecameVisible(item);
  }
}
