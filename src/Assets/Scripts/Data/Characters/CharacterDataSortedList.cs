/*
 * Holds an ordered list of character asset references and can preload them. The characterData
 * property resolves each reference's asset into a new list on every read.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.Core;

[CreateAssetMenu]
public class CharacterDataSortedList : ScriptableObject
{
    [WeakReference][SerializeField] private List<AssetReferenceCharacterData> _characterData = new List<AssetReferenceCharacterData>();

    public List<CharacterData> characterData
    {
        get { return _characterData.ConvertAll( data => data.asset ); }
    }

    public Coroutine Preload()
    {
        return TaskManager.CreateTask( PreloadCoroutine() ).Start();
    }

    private IEnumerator PreloadCoroutine()
    {
        // Loads are awaited one at a time in list order, not in parallel.
        foreach( AssetReferenceCharacterData characterData in _characterData )
        {
            yield return characterData.LoadAsyncCoroutine();
        }
        
        yield break;
    }
}
