/*
 * Forwards presses to the share service, finding it on the first press and caching it afterwards.
 */
using UnityEngine;

public class ShareButton : MonoBehaviour {

	public  void OnPress()
	{
		if (_shareService == null)
		{
			_shareService = GameObject.FindObjectOfType<ShareService>();
		}

		_shareService.RequestShare();
	}

	private ShareService _shareService;
}
