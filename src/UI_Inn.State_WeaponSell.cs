using UnityEngine;

public partial class UI_Inn
{
	public partial class State_WeaponSell : State_Base
	{
	}
}
