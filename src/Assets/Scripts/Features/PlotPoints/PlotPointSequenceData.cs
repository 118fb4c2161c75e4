/*
 * Asset describing one plot point sequence: its localized title and description, the ordered
 * actions PlotPointDialog runs, and a switch for foreground objects. It also numbers the dialogue
 * lines held in its DialogueSet actions.
 */
using SoltaVex.Services.Localization;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.RalleTo.Features.PlotPoints.Actions;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints
{
	[CreateAssetMenu]
	public class PlotPointSequenceData : ScriptableObject
    {
		[SerializeField]
		private LocalizableString _title;
		public string title { get { return _title; } }

		[SerializeField]
		private LocalizableString _description;
		public string description { get { return _description; } }

		[SerializeField]
		private List<PlotPointAction> _actions;
		public IEnumerable<PlotPointAction> actions { get { return _actions.AsEnumerable(); } }

		[SerializeField]
		private bool _useForegroundObjects = true;
		public bool useForegroundObjects { get { return _useForegroundObjects; } }

		/// <summary>
		/// Counts Dialogue entries across the DialogueSet actions in list order and returns the
		/// 1-based position of the match, or -1 if there is none. For example, with sets of 2 and 3
		/// lines, the second line of the second set gives 4.
		/// </summary>
		public int GetDialogActionIndex(Dialogue dialogAction)
		{
			int index = 0;

			foreach (PlotPointAction action in _actions)
			{
				if (!(action is DialogueSet))
					continue;

				foreach (Dialogue subDialogAction in ((DialogueSet)action).subActions)
				{
					++index;
					if (subDialogAction == dialogAction)
						return index;
				}
			}

			return -1;
		}

		/// <summary>
		/// Counts the same way without a match, so valid indices run from 1 to this total.
		/// </summary>
		public int GetTotalDialogActions()
		{
			int count = 0;

			foreach (PlotPointAction action in _actions)
			{
				if (!(action is DialogueSet))
					continue;

				count += ((DialogueSet)action).subActions.Count();
			}

			return count;
		}
	}
}
