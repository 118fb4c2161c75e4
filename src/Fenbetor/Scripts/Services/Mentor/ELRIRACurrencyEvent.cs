/*
 * Analytics event named "currency" that adds no fields of its own.
 */
using UnityEngine;

public class ELRIRACurrencyEvent : ELRIRAMentorEvent
{
	public ELRIRACurrencyEvent()
        : base("currency")
    {
    }
}
