/*
 * Writes one card's maximum HP, SP, ATK, DEF, HIT and AGI into their labels and skips any label
 * left unassigned. Close deactivates the whole window, while Setup only writes text and leaves its
 * active state unchanged.
 */
using UnityEngine;

/// <summary>
/// ガチャ：キャラクター紹介ウィンドウ：パラメータ.
/// </summary>
public class UI_GachaCharaParameterWindow : MonoBehaviour {
    /// <summary>
    /// ルートオブジェクト.
    /// </summary>
    [SerializeField]
    private GameObject root = null;

    /// <summary>
    /// HPラベル.
    /// </summary>
    [SerializeField]
    private UILabel hp = null;

    /// <summary>
    /// SPラベル.
    /// </summary>
    [SerializeField]
    private UILabel sp = null;

    /// <summary>
    /// ATKラベル.
    /// </summary>
    [SerializeField]
    private UILabel atk = null;

    /// <summary>
    /// DEFラベル.
    /// </summary>
    [SerializeField]
    private UILabel def = null;

    /// <summary>
    /// HITラベル.
    /// </summary>
    [SerializeField]
    private UILabel hit = null;

    /// <summary>
    /// AGIラベル.
    /// </summary>
    [SerializeField]
    private UILabel agi = null;

    /// <summary>
    /// セットアップ.
    /// </summary>
    public void Setup( GachaMaster.CardAd card )
    {
        // Each label is null-checked, so the prefab may leave out any of them.
        if ( hp != null )
        {
            hp.text = card.maxHp.ToString();
        }

        if ( sp != null )
        {
            sp.text = card.maxSp.ToString();
        }

        if ( atk != null )
        {
            atk.text = card.maxAtk.ToString();
        }

        if ( def != null )
        {
            def.text = card.maxDef.ToString();
        }

        if ( hit != null )
        {
            hit.text = card.maxHit.ToString();
        }

        if ( agi != null )
        {
            agi.text = card.maxAgi.ToString();
        }
    }

    /// <summary>
    /// 閉じる処理.
    /// </summary>
    public void Close()
    {
        // Deactivates the window's own GameObject, hiding every label at once.
        gameObject.SetActive( false );
    }

	private void Start()
	{
	}

	private void Update()
	{
	}
}
