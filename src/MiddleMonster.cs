using UnityEngine;

/// <summary>
/// 中型モンスター.
/// </summary>
public class MiddleMonster : Monster
{
}
