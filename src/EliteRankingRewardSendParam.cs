/*
 * Request body for the elite ranking reward call, carrying one user id.
 */
using UnityEngine;

public class EliteRankingRewardSendParam
{
	// ユーザーID
	public int userId;
}
