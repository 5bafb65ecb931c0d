/*
 * Request body for the elite ranking call, carrying only a user id.
 */
using UnityEngine;

public class EliteRankingSendParam
{
	// ユーザーID
	public int userId;
}
