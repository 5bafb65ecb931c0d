/*
 * A single elite rank tier: its number, display name, threshold and rewards, with rank cast to
 * EliteRank.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EliteRewardRank
{
	public int rank;

	public string rankName = String.Empty;

	public int threshold;

	public List<EliteReward> rewards = new List<EliteReward>();

	public EliteRank Rank { get { return (EliteRank)rank; } }
}
