// Stand-in support for the native SDK stand-ins (IronSource, VoxelBusters): a hidden object that gives them frames, as the native side would call back on the main thread.
using System;
using System.Collections;
using UnityEngine;

internal sealed class PluginHost : MonoBehaviour
{
    private static PluginHost _instance;

    /// <summary>Raised every frame while the host lives.</summary>
    public static event Action onUpdate;

    public static void Run(IEnumerator routine)
    {
        Instance().StartCoroutine(routine);
    }

    /// <summary>Makes sure the host exists, so that onUpdate is raised.</summary>
    public static void Ensure()
    {
        Instance();
    }

    private static PluginHost Instance()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("PluginHost");
            go.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(go);
            _instance = go.AddComponent<PluginHost>();
        }
        return _instance;
    }

    private void Update()
    {
        Action handler = onUpdate;
        if (handler != null)
        {
            handler();
        }
    }
}
