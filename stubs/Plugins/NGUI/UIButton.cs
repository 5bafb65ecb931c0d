// Part of the NGUI stand-in: a button; a click runs its onClick delegates while it is enabled.
using System.Collections.Generic;

public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
