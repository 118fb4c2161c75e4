/*
 * Serves as a Unity asset, created from the Settings/Audio menu, that holds the game's audio clip
 * references for music, stingers and sound effects. Most clips are serialized fields set in the
 * inspector. The two properties instead read their clips from the BaseGameController singleton, so
 * they return whatever that controller holds at the moment of the call.
 */
using UnityEngine;

using FullSerializer;
using System;
using SoltaVex.Core;

[CreateAssetMenu(menuName = "Settings/Audio")]
public class AudioConfigurationData : ScriptableObject
{

    #region Properties
    /// <summary>
    /// Forwards to BaseGameController.instance on every read, so this asset stores no music loop of
    /// its own and needs that singleton to be set, since it is dereferenced directly.
    /// </summary>
    public ResourcesReferenceAudioClip gameMusicLoop
    {
        get
        {
            return BaseGameController.instance.gameMusicLoop;
        }
    }

    /// <summary>
    /// Like gameMusicLoop, this is read through the controller each time, so changing the clip on
    /// the controller changes what this returns.
    /// </summary>
    public ResourcesReferenceAudioClip seasonTitleStinger
    {
        get
        {
            return BaseGameController.instance.seasonTitleStinger;
        }
    }
	#endregion

	#region Serialized Fields
	/// <summary>
	/// Header attributes only group the fields under titles in the Unity inspector and do not
	/// change how they are serialized.
	/// </summary>
	[Header("Music")]
	[WeakReference]
	public AssetReferenceAudioClip mapScreenAmbience;
	[WeakReference]
	public AssetReferenceAudioClip bossMusic;

	[Header("Stingers")]
	[WeakReference]
	public AssetReferenceAudioClip bossFightSuccess;
	[WeakReference]
	public AssetReferenceAudioClip goalCompleteStinger;
	[WeakReference]
	public AssetReferenceAudioClip seasonCompleteStinger;

	[Header("SFX")]
	[WeakReference]
	public AssetReferenceAudioClip cashCollect;
	[WeakReference]
	public AssetReferenceAudioClip cashHittingWallet;
	[WeakReference]
	public AssetReferenceAudioClip liquorHittingWallet;
	[WeakReference]
	public AssetReferenceAudioClip hashCoinsHittingWallet;
	[WeakReference]
	public AssetReferenceAudioClip sparkleEffect;
	/// <summary>
	/// The five boss hit clips are separate fields rather than a list, so code choosing among them
	/// has to refer to each one by name.
	/// </summary>
	[WeakReference]
	public AssetReferenceAudioClip bossFightHit1;
	[WeakReference]
	public AssetReferenceAudioClip bossFightHit2;
	[WeakReference]
	public AssetReferenceAudioClip bossFightHit3;
	[WeakReference]
	public AssetReferenceAudioClip bossFightHit4;
	[WeakReference]
	public AssetReferenceAudioClip bossFightHit5;
	[WeakReference]
	public AssetReferenceAudioClip buyCustomer;
	[WeakReference]
	public AssetReferenceAudioClip customerAppears;
	[WeakReference]
	public AssetReferenceAudioClip popupOpen;
	[WeakReference]
	public AssetReferenceAudioClip trunkAppears;
	[WeakReference]
	public AssetReferenceAudioClip crowBarPull;
	[WeakReference]
	public AssetReferenceAudioClip trunkPop;
	[WeakReference]
	public AssetReferenceAudioClip cardPresent;
	[WeakReference]
	public AssetReferenceAudioClip fancyCardPresent;
	[WeakReference]
	public AssetReferenceAudioClip jailPromoScreen;
	[WeakReference]
	public AssetReferenceAudioClip bustedScreen;
	[WeakReference]
	public AssetReferenceAudioClip businessUpgrade;
	[WeakReference]
	public AssetReferenceAudioClip closeMenu;
	[WeakReference]
	public AssetReferenceAudioClip openMenu;
	[WeakReference]
	public AssetReferenceAudioClip purchase;
	[WeakReference]
	public AssetReferenceAudioClip breakpointHit;
	[WeakReference]
	public AssetReferenceAudioClip breakpointMultiplier;
	[WeakReference]
	public AssetReferenceAudioClip breakpointReward;
	[WeakReference]
	public AssetReferenceAudioClip onOffButton;
	[WeakReference]
	public AssetReferenceAudioClip tvCrew;
	[WeakReference]
	public AssetReferenceAudioClip redArrow;
	[WeakReference]
	public AssetReferenceAudioClip cardHittingHUD;
	[WeakReference]
	public AssetReferenceAudioClip lunchBag;
	/// <summary>
	/// The voice clips declared here are numbered 2 through 7.
	/// </summary>
	[WeakReference]
	public AssetReferenceAudioClip voice2;
	[WeakReference]
	public AssetReferenceAudioClip voice3;
	[WeakReference]
	public AssetReferenceAudioClip voice4;
	[WeakReference]
	public AssetReferenceAudioClip voice5;
	[WeakReference]
	public AssetReferenceAudioClip voice6;
	[WeakReference]
	public AssetReferenceAudioClip voice7;
	[WeakReference]
	public AssetReferenceAudioClip automatePopupGreyout;
    #endregion

}
