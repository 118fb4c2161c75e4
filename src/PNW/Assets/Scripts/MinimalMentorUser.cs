/*
 * Supplies mentor services with minimal user stats: a Hashtable holding the player's ID and a
 * fixed level.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.ThirdParty.TaskManager;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.Attribution;

public class MinimalMentorUser : IMentorUserData
{
	public MinimalMentorUser()
	{
	}

	public Hashtable GetUserStats()
	{
		Hashtable returnValue = new Hashtable();
		returnValue[ "id" ] = PlayerIDHelper.GetPlayerID();
		// Level is hard-coded to 1, so every caller gets the same value.
		returnValue[ "level" ] = 1;
		return returnValue;
	}
}
