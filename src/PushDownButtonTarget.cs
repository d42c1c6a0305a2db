/*
 * Base class whose empty virtual handlers PushDownButton calls; subclasses override only the ones
 * they need.
 */
using UnityEngine;

public class PushDownButtonTarget: MonoBehaviour
{
	public virtual void ButtonDown()
	{
	}

	public virtual void ButtonWarning()
	{
	}

	public virtual void ButtonUp()
	{
	}
}
