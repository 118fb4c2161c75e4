/*
 * Holds the editor settings for one business in a season: its breakpoints, the crate tied to them,
 * and whether auto collect can be bought. Most properties read serialized fields or weak asset
 * references, which Preload loads one after another and Unload releases. The two computed
 * properties check these settings against UserData.current, so their answers change as the user's
 * goal, characters, businesses and cash change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SoltaVex.Core;
using SoltaVex.Services.Localization;
using SoltaVex.ThirdParty.TaskManager;

[CreateAssetMenu(fileName = "ActiveBusinessData_",
				  menuName = "Game/Activity/Data/Active Business",
				  order = 1)]
public class ActiveBusinessData : ScriptableObject
{
	[Header("Business Settings")]
	[WeakReference][SerializeField] AssetReferenceBusinessData _businessDataAssetReference = null;
	[SerializeField] List<BusinessData.Breakpoint> _breakpoints = null;
	[WeakReference][SerializeField] AssetReferenceCrateData _breakpointCrateDataAssetReference = null;

	[Header("Auto Collect")]
	[SerializeField] bool _canAutoCollect = false;
	[SerializeField] int _autoCollectMinimumGoal = 0;
	[EconomyDisplay("autoCollectCost", new string[] { })]
	[SerializeField] EconomyEquation _autoCollectCost = null;

	[Header("Auto Collect Requirements")]
	[Tooltip("Use 0 to disable")]
	[SerializeField] int _requiredBusinessLevel = 0;
	[Tooltip("Leave blank to disable")][WeakReference]
	[SerializeField] AssetReferenceCharacterData _requiredCharacterAssetReference = null;
	[Tooltip("Leave Required Character blank to disable")]
	[SerializeField] int _requiredCharacterLevel = 0;
	[SerializeField] LocalizableString _requirementText = null;

	#region Properties
	public BusinessData businessData { get { return _businessDataAssetReference.asset; } }
	public List<BusinessData.Breakpoint> breakpoints { get { return _breakpoints; } }
	public CrateData breakpointCrateData { get { return _breakpointCrateDataAssetReference.asset; } }

	public bool canAutoCollect { get { return _canAutoCollect; } }
	public int autoCollectMinimumGoal { get { return _autoCollectMinimumGoal; } }
	public EconomyEquation autoCollectCost { get { return _autoCollectCost; } }

	public int requiredBusinessLevel { get { return _requiredBusinessLevel; } }
	public CharacterData requiredCharacter { get { return _requiredCharacterAssetReference.asset; } }
	public int requiredCharacterLevel { get { return _requiredCharacterLevel; } }
	public LocalizableString requirementText { get { return _requirementText; } }

	/// <summary>
	/// Checks run in order, and the first failure returns false. Auto collect must be enabled, then
	/// any positive minimum goal must be reached, then either the character branch or the business
	/// branch must pass. For example, a minimum goal of 5 with the user at goal 3 fails before any
	/// level is checked.
	/// </summary>
	public bool doesMeetAutoCollectRequirements
	{
		get
		{
			if (!canAutoCollect)
				return false;

			if (_autoCollectMinimumGoal > 0 && UserData.current.goal < _autoCollectMinimumGoal)
				return false;

			// When a required character is set, only that character's ownership and level count.
			// The business level, built and purchased checks are skipped.
			if (requiredCharacter != null)
			{
				Character character = UserData.current.GetCharacterFromCharacterData(requiredCharacter);
				if (character == null || character.level < requiredCharacterLevel)
					return false;
			}
			else
			{
				Business business = UserData.current.GetBusinessFromBusinessData(_businessDataAssetReference.asset);
				// A required business level of 0 passes any level, but the business must still
				// exist, be built and be purchased.
				if (business == null ||
					business.level < requiredBusinessLevel ||
					business.isBuilt == false ||
					business.purchased == false)
				{
					return false;
				}
			}
            return true;
        }
    }
    public bool canPurchaseAutoCollect
    {
        get
        {
            // Both the requirements and the evaluated cost must pass, and cash equal to the cost
            // is enough.
            return (doesMeetAutoCollectRequirements && (UserData.current.cash >= autoCollectCost.Evaluate(null, false)));
        }
    }
	#endregion

	#region Public Methods
	public Coroutine Preload()
	{
		return TaskManager.CreateTask(PreloadCoroutine()).Start();
	}

	private IEnumerator PreloadCoroutine()
	{
		// A reference is loaded only when it has a path, so a blank optional reference such as an
		// unset required character is skipped. Each load is awaited before the next starts.
		if (!string.IsNullOrEmpty(_businessDataAssetReference.path))
			yield return _businessDataAssetReference.LoadAsyncCoroutine();

		if(!string.IsNullOrEmpty(_breakpointCrateDataAssetReference.path))
			yield return _breakpointCrateDataAssetReference.LoadAsyncCoroutine();

		if (!string.IsNullOrEmpty(_requiredCharacterAssetReference.path))
			yield return _requiredCharacterAssetReference.LoadAsyncCoroutine();
	}

	public void Unload()
	{
		_businessDataAssetReference.Unload();
		_breakpointCrateDataAssetReference.Unload();
		_requiredCharacterAssetReference.Unload();
	}
	#endregion
}
