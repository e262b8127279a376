using UnityEngine;

/// <summary>
/// Simple script that enables, disables, or toggles another script on click. Useful for writing tutorial sequences.
/// </summary>

public class UIButtonComponent : MonoBehaviour
{
	public enum Action
	{
		Enable,
		Disable,
		Toggle,
	}

	public MonoBehaviour target;
	public Action action = Action.Disable;

	void OnClick ()
	{
		if (target != null)
		{
			// Any value other than Enable or Disable toggles.
			if (action == Action.Disable) target.enabled = false;
			else if (action == Action.Enable) target.enabled = true;
			else target.enabled = !target.enabled;
		}
	}
}
