using UnityEngine;

/// <summary>
/// 親ボス of a boss group: the bosses of its group die when it dies (see Monster_2014).
/// </summary>
public class Monster_2011 : BossMonster
{
}
