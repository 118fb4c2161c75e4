/*
 * Receives credit grants from the backend's "credits" auxiliary data and shows each grant in a
 * dialog. Each JSON entry becomes a CreditEntry whose items are built through a key-to-type
 * lookup. Entries go into a queue, and a coroutine hands them one at a time to SequenceService as
 * dialog sequences. When a credit dialog closes, its ID is recorded as claimed, its valid credits
 * are given to the current user, and the sequence ends. Entries are tracked in the queue, then in
 * the processing list until claimed, so repeated backend data does not show the same credit twice.
 */
using SoltaVex.Core;
using SoltaVex.DynamicPopTables;
using SoltaVex.ThirdParty.LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class CreditService : ServiceBase
{
    [SerializeField]
    private List<CreditTypeLookup> _creditTypes;

    /// <summary>
    /// Maps each credit key in the JSON to the Credit subtype built for it. CreateLookupTable fills
    /// it from _creditTypes.
    /// </summary>
    private Dictionary<string, Type> _creditTypeLookup;

    [SerializeField]
    private List<SourcePrefabOverride> _sourcePrefabOverrides = new List<SourcePrefabOverride>();

    /// <summary>
    /// _creditQueue holds entries waiting for a sequence. _processingCredits holds entries whose
    /// sequence has been queued but whose dialog has not yet closed.
    /// </summary>
    private List<CreditEntry> _creditQueue = new List<CreditEntry>();
    private List<CreditEntry> _processingCredits = new List<CreditEntry>();

    #region Public Functions

    /// <summary>
    /// The lookup table is built before the backend handler is registered, because parsing incoming
    /// credits reads _creditTypeLookup.
    /// </summary>
    public override void Initialize()
    {
        CreateLookupTable();
        StartCoroutine(RewardCreditsLoop());
        BackendServiceCallManager.instance.AddAuxiliaryDataHandler("credits", QueueCreditsFromJSON);
    }

    /// <summary>
    /// A key is skipped if it is already queued, being processed or recorded as claimed. An empty
    /// payload returns at once.
    /// </summary>
    public void QueueCreditsFromJSON(JsonData data)
    {
        if (data.Count == 0)
        {
            return;
        }

        foreach (string key in data.Keys)
        {
            if (_creditQueue.Concat(_processingCredits).Any(x => x.id == key) || UserData.current.claimedCreditIDs.Contains(key))
            {
                continue;
            }

            string message = (string)data[key]["message"];
            string source = string.Empty;

            // "source" is optional. If reading or casting it throws, source stays empty, and later
            // the default dialog is used.
            try
            {
                source = (string)data[key]["source"];
            }
            catch
            {
            }

            var entry = new CreditEntry
            {
                id = key,
                credits = MakeCreditsFromJSON(data[key]["creditItems"], source),
                message = message,
                source = source
            };

            // Entries with no parsed credits are dropped without being marked claimed, so the same
            // key can be parsed again later.
            if (entry.credits.Count > 0)
            {
                _creditQueue.Add(entry);
            }
        }
    }

    #endregion

    #region Protected Functions

    protected override void OnDestroy()
    {
        BackendServiceCallManager.instance.RemoveAuxiliaryDataHandler("credits");
    }

    #endregion

    #region Private Functions

    /// <summary>
    /// Dictionary.Add throws if two entries in _creditTypes share a key.
    /// </summary>
    private void CreateLookupTable()
    {
        _creditTypeLookup = new Dictionary<string, Type>(_creditTypes.Count);

        foreach (var creditType in _creditTypes)
        {
            _creditTypeLookup.Add(creditType.key, creditType.type.type);
        }
    }

    /// <summary>
    /// Each frame, every queued entry is moved to the processing list and queued as a sequence. The
    /// dialogs themselves appear as SequenceService starts each sequence.
    /// </summary>
    private IEnumerator RewardCreditsLoop()
    {
        while (true)
        {
            while (_creditQueue.Count > 0)
            {
                var entry = _creditQueue[0];
                _creditQueue.RemoveAt(0);
                _processingCredits.Add(entry);
                SequenceService.instance.QueueSequence(GetShowDialogSequence(entry));
            }

            yield return null;
        }
    }

    /// <summary>
    /// The returned sequence shows a credit dialog and attaches a close handler. The handler
    /// removes itself, records the ID as claimed, gives only the valid credits, removes the entry
    /// from processing, and calls end so the next sequence can start.
    /// </summary>
    private SequenceStartCallback GetShowDialogSequence(CreditEntry creditEntry)
    {
        return end =>
        {
            Action<BaseCreditDialog> onDialogShown = creditDialog =>
            {
                Action<DialogBase> resultCallback = null;
                resultCallback = dialog =>
                {
                    dialog.onClosed -= resultCallback;
                    UserData.current.AddClaimedCreditID(creditEntry.id);

                    foreach (var credit in creditEntry.credits.Where(x => x.isValid))
                    {
                        credit.Give(UserData.current);
                    }

                    _processingCredits.Remove(creditEntry);
                    end();
                };

                creditDialog.onClosed += resultCallback;
                creditDialog.Show(creditEntry.credits, creditEntry.message);
            };

            // A source with a configured prefab is shown synchronously from that prefab. Otherwise
            // the "CreditDialog" dialog is loaded asynchronously.
            var prefabOverride = GetPrefabOverride(creditEntry.source);
            if (prefabOverride != null)
            {
                ScreenManager.instance.ShowDialogSync<BaseCreditDialog>(prefabOverride, true, false, onDialogShown);
            }
            else
            {
                ScreenManager.instance.ShowDialogAsync<BaseCreditDialog>("CreditDialog", true, false, onDialogShown);
            }
        };
    }

    /// <summary>
    /// Returns the prefab of the first override whose key equals source, or null if none matches.
    /// </summary>
    private GameObject GetPrefabOverride(string source)
    {
        var prefabOverride = _sourcePrefabOverrides.Find(element => element.sourceKey == source);
        return prefabOverride != null ? prefabOverride.prefab : null;
    }

    /// <summary>
    /// Keys with no entry in the lookup are skipped. Any exception is logged and yields an empty
    /// list, which drops the whole entry.
    /// </summary>
    private List<Credit> MakeCreditsFromJSON(JsonData data, string source)
    {
        try
        {
            if (data == null)
            {
                return new List<Credit>();
            }

            var credits = new List<Credit>();

            foreach (string creditKey in data.Keys)
            {
                if (_creditTypeLookup.ContainsKey(creditKey))
                {
                    // The source string is converted to JsonData and passed to Credit.Create along
                    // with the item's own JSON.
                    var credit = Credit.Create(_creditTypeLookup[creditKey], data[creditKey], (JsonData)source);
                    credits.Add(credit);
                }
            }

            return credits;
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("Caught exception parsing credit JSON:\n{0}", e);
        }

        return new List<Credit>();
    }

    #endregion

	/// <summary>
	/// A serialized pair of a JSON key and a Credit subtype. FormerlySerializedAs lets Unity load
	/// values stored under the field names key and type.
	/// </summary>
	[Serializable]
	public class CreditTypeLookup
	{
		public string key
		{
			get { return _key; }
		}
		
		public TypeReference type
		{
			get { return _type; }
		}

		[SerializeField]
		[FormerlySerializedAs("key")]
		private string _key = string.Empty;

		[SerializeField]
		[TypeReferenceFilter(typeof(Credit))]
		[FormerlySerializedAs("type")]
		private TypeReference _type;
	}

	/// <summary>
	/// Maps a source key to a dialog prefab held through an asset reference. The prefab property
	/// returns the referenced asset.
	/// </summary>
	[Serializable]
	private class SourcePrefabOverride
	{
		public string sourceKey
		{
			get { return _sourceKey; }
		}

		public GameObject prefab
		{
			get { return _prefab.asset; }
		}
		
		[SerializeField]
		private string _sourceKey = string.Empty;

		[SerializeField]
		[WeakReference]
		private AssetReferencePrefab _prefab;
	}

	/// <summary>
	/// One backend credit grant, keyed by its ID.
	/// </summary>
	private class CreditEntry
	{
		public string id;
		public List<Credit> credits;
		public string message;
		public string source;
	}
}
