using UnityEngine;

public class LowMonster : Monster
{
}
