/*
 * A single reward entry that also serves as a present item through IPresentItemInfo. The raw type
 * decides which typed id getter returns id, and the other getters return -1.
 */
using System;
using UnityEngine;

public class EliteReward : IPresentItemInfo
{
	public int type;

	public int id;

	public int num;

	public int target;
	
	public int rarity;

	public string name = String.Empty;

	public ulong Id { get { return (ulong)id; } }

	public PresentModel.Param.TypeIndex PresentType { get { return (PresentModel.Param.TypeIndex)this.type; } }

	public int Num { get { return this.num; } }

	public int Rarity { get { return this.rarity; } }

	/// <summary>
	/// Example: with type Card and id 1001, cId gives 1001, while wId, iId and aId give -1.
	/// </summary>
	public int cId { get { return PresentType == PresentModel.Param.TypeIndex.Card ? this.id : -1; } }

	public int wId { get { return PresentType == PresentModel.Param.TypeIndex.Weapon ? this.id : -1; } }

	public int iId { get { return PresentType == PresentModel.Param.TypeIndex.Item ? this.id : -1; } }

	public int aId { get { return PresentType == PresentModel.Param.TypeIndex.Accessory ? this.id : -1; } }

	/// <summary>
	/// These values are fixed for every reward: an empty building model id and a level of -1.
	/// </summary>
	public string buildingModelId { get { return String.Empty; } }

	public int Level { get { return -1; } }
}
