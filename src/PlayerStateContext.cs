using UnityEngine;

/// <summary>
/// プレーヤーのステートのコンテキスト
/// </summary>
public class PlayerStateContext : CharacterStateContext <Player> {
}
