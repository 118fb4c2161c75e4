/*
 * Configures a named slot of the plot point with a character name, a prefab loaded through
 * AssetManager by its reference path, and a flip flag. The work happens in PreviewPerform, which
 * the base Perform also runs.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Core;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    [PlotPointListedAction(null)]
    public class SetUpSlot : PlotPointAction
    {
        [SerializeField]
        [ContextSlot]
        private string _slotName;

        [SerializeField]
        private string _characterName;

        [SerializeField]
        [WeakReference]
        private AssetReferencePrefab _characterPrefabAssetReference;

        [SerializeField]
        private bool _flip;

        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
            // The prefab is loaded at the moment of the call, with null as the second argument to
            // GetAsset.
            plotPoint.SetUpSlot(_slotName, _characterName, AssetManager.Instance.GetAsset<GameObject>(_characterPrefabAssetReference.path, null), _flip);
        }
    }
}
