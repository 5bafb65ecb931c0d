/*
 * Places enemies around a point on the stage and records that point's settings for saving.
 * SpawnEnemy picks a position from how many enemies share the point and which one this is. It then
 * has the character manager create a human or a monster and sets up the sensor, HP bar, group,
 * items, the optional effect and the minimap cursor. CreateSaveData copies the radius and SpawnId
 * into a serializable record.
 */
using UnityEngine;

#pragma warning disable 618
public class EnemySpawnPoint : StageEvent
{
	public int SpawnId;	///< 敵ステータスID

	[SerializeField]
	float radius = 1f;	///< 円状に敵を出す場合の半径

	public float Radius
	{
		get { return radius; }
		set { radius = value; }
	}

	/// @fn
	/// Awake
	/// @brief 初期化
	protected override void Awake()
	{
		base.Awake();

		// Runs after base.Awake and overwrites any serialized value with -1, the same default
		// SaveData uses.
		SpawnId = -1;
	}

	/// @fn
	/// CreateSaveData
	/// @brief セーブ用データの生成
	/// @return セーブ用データ
	public SaveData CreateSaveData()
	{
		var data = new SaveData();
		data.SetParam(this);
		data.radius = this.radius;
		data.spawnId = this.SpawnId;
		return data;
	}

	/// @fn
	/// SpawnEnemy
	/// @brief 敵キャラを生成
	/// @param total		この地点に湧く総数
	/// @param id			出現数番号
	/// @param enemy		敵キャラのデータ
	/// @param isPlayEffect	ポップ時のエフェクトを再生するか？
	/// @return 生成した敵キャラの実体
	public Character SpawnEnemy(int total, int id, InGameManager.Enemy enemy, bool isPlayEffect)
	{
		if (total == 0)
		{
			return null;
		}

		Character character = null;

		// A lone enemy stands on the point itself, lifted 0.01 units.
		Vector3 spawnPos = myTransform.position + new Vector3(0, 0.01f, 0);

		if (total == 2)
		{
			// With two enemies, id 0 goes to the point's right and any other id to its left, each
			// half the radius from the centre.
			float sign = (id == 0) ? 1f : -1f;
			spawnPos = myTransform.position + myTransform.rotation * Vector3.right * sign * radius * 0.5f;
		}
		else if (total > 2)
		{
			// This is the step between enemies, not a start angle: with total 4 the step is 90
			// degrees, so id 3 sits at 270 degrees around local forward, half the radius out.
			float startAngle = (360f / total);
			spawnPos = myTransform.position + myTransform.rotation * Quaternion.Euler(0, startAngle * id, 0) * Vector3.forward * radius * 0.5f;
		}

		if (enemy.param.IsHuman)
		{
			character = Singleton<CharacterManager>.I.PopEnemyHumanCharacter(enemy, spawnPos, myTransform.rotation);
		}
		else
		{
			character = Singleton<CharacterManager>.I.PopEnemyMonsterCharacter(enemy, spawnPos, myTransform.rotation);
		}

		// If the pop fails, null is returned and none of the setup below runs.
		if (character == null)
			return null;

		character.stageEnemyData = enemy;

		character.SetupSensorArea();

		character.SetupHpBar();

		character.GroupID = enemy.data.group;

		//装備しているものをキャラクターに装備する
		character.SetupItems(enemy.param, enemy.data);

		//ポップ時のエフェクトとサウンド
		if (isPlayEffect && enemy.data.appear != 6)
		{
			Singleton<EffectManager>.I.Create(EffectManager.Effect.SpawnEnemy, character.myTransform);
			Singleton<SoundManager>.I.Play(SoundManager.SE.enemy_appear, false, 0f);
		}
		// The minimap cursor is added only while an InGameManager exists.
		if (Singleton<InGameManager>.IsValid())
		{
			Singleton<InGameManager>.I.InGameUI.MiniMap.AddChara(character, MiniMap.CursorType.Enemy);
		}

		return character;
	}

	[System.Serializable]
	public class SaveData : StageEvent.SaveData
	{
		public float radius = 1f;	///< 円状に敵を出す場合の半径
		public int spawnId = -1;	///< 敵ステータスID

		public SaveData()
		{
		}
	}
}
