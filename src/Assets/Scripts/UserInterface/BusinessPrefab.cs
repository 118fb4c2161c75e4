using UnityEngine;

/// <summary>
/// A business and the instance of its prefab shown on the business upgrade screen (null until loaded).
/// </summary>
public class BusinessPrefab
{
    public BusinessData businessData;
    public GameObject businessPrefab;
}
