using UnityEngine;

/**
 * Input actions generalize any actions that the simulator can perform. When refreshed, the input action will analyse the
 * environment and determine whether or not the action should be available to perform.
 * 
 * However, it is not this input action that will actually "do" whatever the user/emulator should induce. That is the job of the
 * actual emulator (real or simulated). This is because everything the emulator does, the user must also be able to do, so the
 * implementation of action methods MUST be shared for consistency.
 */
namespace SoltaVex.Simulator
{
	public abstract class BaseInputAction
	{
		public enum Category
		{
			BusinessAddCustomers,
			BusinessAutoCollect,
			BusinessPurchase,
			Build,
			Collection,
			StoreAction,
			Upgrade,
			VideoAds,
		}
		
		public enum ConditionBehavior
		{
			Fixed,
			Dynamic,
		}
		
		/// <summary>
		/// Flags enum: each condition is its own bit, so they combine with bitwise OR, and None
		/// (zero) means no condition.
		/// </summary>
		[System.Flags]
		public enum ConditionType
		{
			None				= 0,
			CashCost			= 1 << 0,
			HashCoinCost		= 1 << 1,
			LiquorCost			= 1 << 2,
			CardCost			= 1 << 3,
			CharacterRequirement	= 1 << 4,
			ExternalConstraint	= 1 << 5, //video ads/daily rewards/etc
		}
		
		public BaseInputAction(Category cat, ConditionType typ, ConditionBehavior behav)
		{
			category = cat;
			type = typ;
			behavior = behav;
		}
		
		public Category category { get; private set; }
		public ConditionType type { get; private set; }
		public ConditionBehavior behavior { get; private set; }
		
		/// <summary>
		/// Cost fields are filled by subclasses inside Refresh, so read them only after a Refresh.
		/// </summary>
		public double costCash { get; protected set; }
		public double costCards { get; protected set; }
		public double costHash { get; protected set; }
		public double costLiquor { get; protected set; }
		
		public bool available { get; protected set; }
		
		/// <summary>
		/// Recomputes costs and availability, returning true only when available changed since the
		/// previous call, not when a cost changed.
		/// </summary>
		public abstract bool Refresh();
		public abstract void Perform();
	}
}
