/*
 * Records which promo is active and when it expires; DateTime.MinValue is used when there is no
 * expiry time.
 */
using SoltaVex.GenericStore;
using System;

public class PromoState : GSObject
{
	public PromoState()
	{
	}

	public string currentPromoReferenceName
	{
		get { return GetProperty<string>(string.Empty, "currentPromoReferenceName"); }
		private set { SetProperty(value, "currentPromoReferenceName"); }
	}

	public DateTime promoExpirationTime
	{
		get { return GetProperty<DateTime>(DateTime.MinValue, "promoExpirationTime"); }
		set { SetProperty(value, "promoExpirationTime"); }
	}

	public void SetPromoData(PromoData promoData)
	{
		currentPromoReferenceName = promoData.referenceName;
		// Only TimedPromoData carries a duration, and its expiry is now plus that duration; for
		// example, a two-hour promo expires two hours from now.
		if (promoData as TimedPromoData != null)
		{
			promoExpirationTime = TimerService.instance.now.Add((promoData as TimedPromoData).duration);
		}
		else
		{
			promoExpirationTime = DateTime.MinValue;
		}
	}

	public void CancelPromo()
	{
		// Clears both fields to the values that mean no promo.
		currentPromoReferenceName = string.Empty;
		promoExpirationTime = DateTime.MinValue;
	}
}
