/*
 * Holds an editor-assigned list of SeasonData assets and hands out that same list, so changes made
 * by callers affect the asset.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "SeasonDataSortedList", menuName = "Game/Features/Season/SeasonDataSortedList", order = 1)]
public class SeasonDataSortedList : ScriptableObject
{
    [SerializeField]
    private List<SeasonData> _seasonData = new List<SeasonData>();
    public List<SeasonData> SeasonData
    {
        get { return _seasonData; }
    }
}
