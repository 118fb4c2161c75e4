/*
 * Shows a crate's display name and its chest icon in a trade row. The icon is looked up from the
 * core configuration by the crate's chest art.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CrateTradeItem : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI _title = null;

    [SerializeField]
    private Image _crateImage = null;


    public void Setup(CrateData crateData)
    {
        _title.text = crateData.displayName;
        _crateImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(crateData.chestArt, true);
    }
}
