/*
 * Holds a popup list, a list of item strings and a close callback, and defines no methods.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UI_ServerSelectList : MonoBehaviour {

	#region SerializeField
	[SerializeField]
	UIPopupList m_PopupList;
	#endregion

	List<string> m_Items;
	Action<string> m_OnClose;
}
