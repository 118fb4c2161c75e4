/*
 * Plot-point group action holding an ordered, serialized list of Dialogue actions, which it
 * exposes as its sub-actions; a new group starts with one Dialogue created for the owning sequence
 * data.
 */
using System.Collections.Generic;
using System.Linq;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class DialogueSet : PlotPointGroupAction
	{
		[UnityEngine.SerializeField]
		private List<Dialogue> _lines = new List<Dialogue>();

		public override IEnumerable<PlotPointAction> subActions
		{
			get
			{
				// Lazy view over the list, so lines added later still show up.
				return _lines.Cast<PlotPointAction>();
			}
		}

		protected override void InitializeSubActions(PlotPointSequenceData owningData)
		{
			Dialogue initialAction = PlotPointAction.Create(typeof(Dialogue), owningData) as Dialogue;
			_lines.Add(initialAction);
		}

		protected override void OnDestroy()
		{
		}
	}
}
