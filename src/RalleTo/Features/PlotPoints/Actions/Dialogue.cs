/*
 * Plot-point action that shows one character line and blocks until the player continues. Perform
 * sets the text and shows the continue button unless input is delayed. It then waits for input,
 * reports how long the line was on screen, and hides the button and the character bubble. The
 * preview methods do only the show half and the hide half, without waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services.Localization;
using SoltaVex.Services.Mentor;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	public class Dialogue : PlotPointAction
	{
		[ContextCharacter]
		[SerializeField]
		private string _character;
		[SerializeField]
		private LocalizableString _text;
		[SerializeField]
		private OffscreenBubbleType _offscreenBubbleType;

		public string character
		{
			get
			{
				return _character;
			}
		}

		public string text
		{
			get
			{
				return _text;
			}
		}

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			plotPoint.SetDialogueText(_character, _text, _offscreenBubbleType);
			if (!plotPoint.inputIsDelayed)
			{
				plotPoint.SetContinueButtonActive(true);
			}

			// Real time since startup is used, so the duration sent below is in unscaled seconds
			// whatever the time scale.
			float startSeconds = Time.realtimeSinceStartup;
			yield return plotPoint.WaitForInput();

			Mentor.Instance.SendEvent(new PlotPointDialogViewedEvent(plotPoint.data.name, 0, plotPoint.data.GetDialogActionIndex(this), plotPoint.data.GetTotalDialogActions(), Time.realtimeSinceStartup - startSeconds));
			plotPoint.SetContinueButtonActive(false);
			plotPoint.ShowCharacterBubble(_character, false, _offscreenBubbleType);
		}

		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			plotPoint.SetDialogueText(_character, _text, _offscreenBubbleType);
		}

		public override void CompletePreviewPerform(IPlotPointDelegate plotPoint)
		{
			plotPoint.ShowCharacterBubble(_character, false, _offscreenBubbleType);
		}

		public enum OffscreenBubbleType
		{
			Normal,
			SpikySmall,
			SpikyLarge
		}
	}
}
