using UnityEngine;

public class BossMonster : Monster
{
}
