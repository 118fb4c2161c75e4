/*
 * Holds at most one pending share item and keeps the single share button in step with it. The
 * button shows only while share data is armed and the override stack is off, and arming, disarming
 * or any override switch refreshes it. Pressing share opens a dialog with the armed text.
 */
using UnityEngine;
using SoltaVex.Core;
using SoltaVex.Services.Gameplay.Currency;

public class ShareService : ServiceBase
{
    #region Properties
    /// <summary>
    /// Looked up in the scene on first access and cached afterwards.
    /// </summary>
    public static ShareService instance
    {
        get
        {
			if (_instance == null)
				_instance = FindObjectOfType<ShareService>();
			return _instance;
        }
    }

    public SwitchStack disableShareButtonOverride { get { return _disableShareButtonOverride; } }

    private bool _shareButtonVisible { get { return _disableShareButtonOverride.Off && _shareData != null; } }
    #endregion

    #region Initialization/Destruction
    /// <summary>
    /// Must run before any arm, disarm or switch call, since RefreshButton uses the button and
    /// override stack set here.
    /// </summary>
    public override void Initialize()
    {
        _shareButton = FindObjectOfType<ShareButton>();

        _disableShareButtonOverride = new SwitchStack();
        _disableShareButtonOverride.onSwitch += OnDisableShareButtonOverrideSwitchedHandler;

        RefreshButton();
    }

    protected override void OnDestroy()
    {
		if (_disableShareButtonOverride != null)
			_disableShareButtonOverride.onSwitch -= OnDisableShareButtonOverrideSwitchedHandler;
    }
    #endregion

    #region Event Handlers
    private void OnDisableShareButtonOverrideSwitchedHandler(SwitchStack stack, bool value)
    {
        RefreshButton();
    }

    private void RefreshButton()
    {
        _shareButton.gameObject.SetActive(_shareButtonVisible);
    }
    #endregion

    #region Public Methods
    public void ArmShareQuote(CharacterData character, string quote)
    {
		_shareData = new QuoteShareData(character, quote);
		RefreshButton();
    }

    public void DisarmShare()
    {
		_shareData = null;
		RefreshButton();
    }

	/// <summary>
	/// Expects share data to be armed; the button that calls this is active only while it is.
	/// </summary>
	public void RequestShare()
	{
		ShareDialog.Show(_shareData.GetText());
	}
    #endregion

    #region Member Variables
    private static ShareService _instance;

    private ShareData _shareData;

    // User Interface
    private SwitchStack _disableShareButtonOverride;

    ShareButton _shareButton;
    #endregion
}
