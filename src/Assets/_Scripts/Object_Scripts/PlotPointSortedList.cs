/*
 * Asset holding a serialized PlotPointInfo list, which it exposes directly as that same list
 * object.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class PlotPointSortedList : ScriptableObject
{
    [SerializeField] private List<PlotPointInfo> _plotPointList;
    public List<PlotPointInfo> plotPointList { get { return _plotPointList; } }
}
