using UnityEngine;

public class MiddleMonster : Monster
{
}
