/// <summary>
/// A crusade reward step: what is given when the floor or point count reaches targetNum.
/// </summary>
[System.Serializable]
public class CrusadeRewardItem : GlobalDataManager.RewardItem
{
}
