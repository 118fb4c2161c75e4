using System;

namespace SoltaVex.RalleTo.DangerousNastyPieceOfDirt
{
	/// <summary>
	/// Something that others can subscribe to: it raises <see cref="OnEventRealized"/> when its event happens.
	/// </summary>
	public interface ISubscribableGuy
	{
		event Action OnEventRealized;
	}
}
