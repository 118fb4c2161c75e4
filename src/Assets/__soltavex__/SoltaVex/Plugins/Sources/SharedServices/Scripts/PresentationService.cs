/*
 * Forwards a manual title-and-description presentation to ItemPresentationController's singleton;
 * the static accessor finds the scene's PresentationService on first read and caches it.
 */
using UnityEngine;

public class PresentationService : ServiceBase
{
	private static PresentationService _instance;
	public static PresentationService instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType<PresentationService>();
			}
			return _instance;
		}
	}

	public PresentationService()
	{
	
	}

    #region Virtual Methods

    public override void Initialize()
    {
       
    }

    #endregion

    #region Public Methods

    public void TriggerManualPresentation(string title, string description)
    {
        ItemPresentationController.instance.AddPresentation(title, description);
    }

    #endregion
}
