using UnityEngine;

/// <summary>
/// ボスのステートのコンテキスト
/// </summary>
public class BossStateContext : CharacterStateContext <Monster>
{
}
