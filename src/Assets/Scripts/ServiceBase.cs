/*
 * Base MonoBehaviour for services, with overridable Initialize and OnDestroy hooks.
 */
using UnityEngine;

public abstract class ServiceBase : MonoBehaviour
{
	public virtual void Initialize()
	{
	}

	protected virtual void OnDestroy()
	{
	}
}
