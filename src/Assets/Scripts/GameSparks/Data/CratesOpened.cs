/*
 * Counts opened crates per crate type in a stored list keyed by CrateType.ToString(). AddCrate
 * increments or appends, GetCrateTypeAmount reads a count, and Reset clears the list.
 */
using SoltaVex.GenericStore;
using System.Collections.Generic;

public class CratesOpened : GSObject
{
	public CratesOpened()
	{
	}

	public class CrateOpenedData : GSObject
	{
		public CrateOpenedData()
		{
		}

		public CrateOpenedData(string crateType, int amount)
		{
			this.crateType = crateType;
			this.amount = amount;
		}

		public string crateType
		{
			get { return GetProperty<string>("crateType"); }
			set { SetProperty(value, "crateType"); }
		}

		public int amount
		{
			get { return GetProperty<int>(0, "amount"); }
			set { SetProperty(value, "amount"); }
		}
	}

	private List<CrateOpenedData> _cratesOpened
	{
		get { return GetListProperty<CrateOpenedData>("cratesOpened"); }
	}

	/// <summary>
	/// Adds to the first entry whose type matches and returns; otherwise it appends a new entry, so
	/// opening one crate twice gives a single entry with amount 2.
	/// </summary>
	public void AddCrate(CrateType crateType, int amount)
	{
		List<CrateOpenedData> cratesOpened = _cratesOpened;
		for (int i = 0; i < cratesOpened.Count; i++)
		{
			if (cratesOpened[i].crateType == crateType.ToString())
			{
				_cratesOpened[i].amount += amount;
				return;
			}
		}
		AddItemToListProperty(new CrateOpenedData(crateType.ToString(), amount), "cratesOpened");
	}

	public void Reset()
	{
		ClearListProperty("cratesOpened");
	}

	/// <summary>
	/// Yields 0 for types never added.
	/// </summary>
	public int GetCrateTypeAmount(CrateType crateType)
	{
		foreach (CrateOpenedData cratePurchaseData in _cratesOpened)
		{
			if (cratePurchaseData.crateType == crateType.ToString())
			{
				return cratePurchaseData.amount;
			}
		}

		return 0;
	}
}
