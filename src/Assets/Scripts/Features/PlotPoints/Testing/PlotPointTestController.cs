/*
 * Unity component that holds a plot point dialog assigned in the inspector and defines no
 * behaviour of its own.
 */
using UnityEngine;

using SoltaVex.Core;
using SoltaVex.Services.Localization;

using SoltaVex.RalleTo.Features.Persistence;
using SoltaVex.RalleTo.Features.PlotPoints.BundleManagement;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features.Server;

public class PlotPointTestController : MonoBehaviour
{
    [SerializeField] private PlotPointDialog _plotPointDialog = null;
}
