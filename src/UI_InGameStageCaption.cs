/*
 * Shows the floor caption banner. Open stores a caption and a completion callback, then starts a
 * coroutine. The coroutine either hides the banner at once (a dialog is open outside co-op, or the
 * mission is already finished) or lays the banner out and builds digit objects for the current and
 * total floor. It then holds for one second while refreshing the floor numbers, and fades
 * everything out over half a second. updateFloor places the current floor, slash, total floor and
 * unit sprite from left to right, then shifts the whole floor group to centre it. Both paths end
 * in Close, which destroys the generated digits and fires the callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class UI_InGameStageCaption : MonoBehaviour {
    [SerializeField]
    private GameObject rootObj;

    [SerializeField]
    private UILabel labelCaption;

    [SerializeField]
    private exSpriteBorder spriteFrameBorder;

    /// <summary>
    /// Alpha that updateFloor applies to every floor digit, the slash and the unit sprite. It is
    /// reset to 1 on each open and driven to 0 by the fade tween.
    /// </summary>
    private float floor_alpha = 1.0f;
    
    [SerializeField]
    public GameObject objFloorRoot;

    [SerializeField]
    public GameObject objFloorNums;

    [SerializeField]
    private exSprite spriteFloorSlash;

    [SerializeField]
    private exSprite spriteFloorUnit;

    /// <summary>
    /// Invoked by Close, which OpenImp reaches on every path, including when the banner is hidden.
    /// </summary>
    [HideInInspector]
    public System.Action onComplete;

    /// <summary>
    /// Digit objects, ones digit first: the entry at index i shows the 10^i place. OpenImp fills
    /// each list with exactly two entries, so each number shows at most two digits.
    /// </summary>
    private List<UI_InGameTimeAttackRemainTimeNum> m_nowFloorNums = new List<UI_InGameTimeAttackRemainTimeNum>();
    private List<UI_InGameTimeAttackRemainTimeNum> m_totalFloorNums = new List<UI_InGameTimeAttackRemainTimeNum>();

    private string caption = string.Empty;

	/// <summary>
	/// Destroys the generated digit objects and empties both lists, so the next Open starts from
	/// none, then runs the callback.
	/// </summary>
	public void Close() {
        foreach(UI_InGameTimeAttackRemainTimeNum numObj in m_nowFloorNums) {
            UnityEngine.Object.Destroy(numObj.gameObject);
        }
        m_nowFloorNums.Clear();

        foreach(UI_InGameTimeAttackRemainTimeNum numObj in m_totalFloorNums) {
            UnityEngine.Object.Destroy(numObj.gameObject);
        }
        m_totalFloorNums.Clear();
        
        if(onComplete != null) {
            onComplete();   
        }
    }

    public void Open(string in_caption, System.Action inOnComplete) {
        
        // Both values are stored before the coroutine starts, because OpenImp reads caption and
        // Close reads onComplete.
        this.onComplete = inOnComplete;
        this.caption = in_caption;

        StartCoroutine(OpenImp());
    }

    private IEnumerator OpenImp() {

        bool isCoop = Singleton<CoopManager>.IsValid() && Singleton<CoopManager>.I.IsCoop;

        int iTweenWait = 0;
        // An open dialog hides the banner only outside co-op; in co-op the banner shows
        // regardless.
        if (Singleton<UIManager>.I.CommonUI.CurrentDialog.IsEnable() && !isCoop)
        {
            // ポップアップが開いている
            this.rootObj.gameObject.SetActive(false);
        }
        else if (Singleton<InGameManager>.I.IsMissionFinished())
        {
            // すでにボス撃破チェック後
            this.rootObj.gameObject.SetActive(false);
        }
        else
        {
            this.rootObj.gameObject.SetActive(true);

            //フレームを表示
            Vector3 posRoot = this.rootObj.gameObject.transform.localPosition;
            // Places the banner root half the panel height below the panel's centre, keeping its x
            // and z.
            this.rootObj.gameObject.transform.localPosition = new Vector3(posRoot.x, -0.5f * Singleton<InGameManager>.I.InGameUI.panelHeight, posRoot.z);
            float frameWidth = Singleton<InGameManager>.I.InGameUI.panelWidth;
            // The border spans twice the panel width, truncated to a whole number: a panel width
            // of 640.4 gives 1280.8, which is stored as 1280.
            this.spriteFrameBorder.width = (float)((int)(frameWidth * 2));
            this.spriteFrameBorder.color = new Color(1f, 1f, 1f, 0.65f);

            //---------------------------------------
            // フロアのα初期化
            //---------------------------------------
            this.floor_alpha = 1f;

            //---------------------------------------
            // 現在のフロア、全体のフロアの数字を生成
            //---------------------------------------
            m_nowFloorNums.Clear();
            // Two digit objects per number are instantiated from the Resources prefab, parented
            // under objFloorNums and left hidden; updateFloor decides which of them to show.
            for (int i = 0; i != 2; ++i)
            {
                var genObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
                genObj.transform.parent = objFloorNums.transform;
                genObj.transform.localPosition = Vector3.zero;
                genObj.transform.localScale = Vector3.one;
                var newNumObj = genObj.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
                newNumObj.Open(delegate()
                {
                });
                newNumObj.gameObject.SetActive(false);
                m_nowFloorNums.Add(newNumObj);
            }

            m_totalFloorNums.Clear();
            for (int i = 0; i != 2; ++i)
            {
                var genObj = UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/UI_InGameTimeAttackRemainTimeNum")) as GameObject;
                genObj.transform.parent = objFloorNums.transform;
                genObj.transform.localPosition = Vector3.zero;
                genObj.transform.localScale = Vector3.one;
                var newNumObj = genObj.GetComponent<UI_InGameTimeAttackRemainTimeNum>();
                newNumObj.Open(delegate()
                {
                });
                newNumObj.gameObject.SetActive(false);
                m_totalFloorNums.Add(newNumObj);
            }

            //---------------------------------------
            // キャプションの設定
            //---------------------------------------
            if (!String.IsNullOrEmpty(this.caption))
            {
                this.labelCaption.gameObject.SetActive(true);
                this.labelCaption.text = this.caption;
            }
            else
            {
                // With no caption the label is hidden and the floor group moves to y 0; with a
                // caption the group keeps its y.
                this.labelCaption.text = string.Empty;
                this.labelCaption.gameObject.SetActive(false);
                Vector3 tmpPos = objFloorRoot.transform.localPosition;
                objFloorRoot.transform.localPosition = new Vector3(tmpPos.x, 0f, tmpPos.z);    // キャプション未設定時はフロアのy位置を中央に寄せる
            }

            //---------------------------------------
            // フロア数を再設定
            //---------------------------------------
            updateFloor();

            // iTweenWait is a captured counter: the tween's oncomplete lambda drops it to 0, and
            // the loop below polls it once per frame, so the coroutine waits for the tween to end.
            // The first tween's value is unused; it only re-runs updateFloor every frame for one
            // second at full alpha.
            iTweenWait = 1;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 1f, "easetype", iTween.EaseType.easeInQuad,
            "onupdate", (iTween.OnUpdateDelegate)((float value) => {
                updateFloor();
            }), "oncomplete", (Action<Vector3>)((Vector3 v) => {
                iTweenWait -= 1;
            })));
            while (iTweenWait > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            // Over 0.5 the tween value eases from 1 to 0. That value becomes the alpha of the
            // caption, its effect colour and the floor display, and 0.65 times it is the border
            // alpha, matching the 0.65 set at open.
            iTweenWait = 1;
            iTween.ValueTo(this.gameObject, iTween.Hash("from", 1f, "to", 0f, "time", 0.5f, "easetype", iTween.EaseType.easeInQuad,
            "onupdate", (iTween.OnUpdateDelegate)((float value) => {
                //  枠のα処理
                Color borderColor = spriteFrameBorder.color;
                borderColor.a = value * 0.65f;
                spriteFrameBorder.color = borderColor;

                // キャプションのα処理
                Color caption_color = labelCaption.color;
                caption_color.a = value;
                labelCaption.color = caption_color;
                Color caption_effect_color = labelCaption.effectColor;
                caption_effect_color.a = value;
                labelCaption.effectColor = caption_effect_color;

                floor_alpha = value;
                updateFloor();
            }), "oncomplete", (Action<Vector3>)((Vector3 v) => {
                iTweenWait -= 1;
            })));
            while (iTweenWait > 0)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        // Reached on both the hidden and the shown path, so onComplete runs after every Open.
        Close();

        yield break;
    }

    private void updateFloor()
    {
        Color setColor = new Color(1f, 1f, 1f, floor_alpha);

        //----------------------------
        // 前のフロア表示
        //----------------------------
        int keta = 0;
        {
            // Counts the decimal digits of the current floor, capped at the two digit objects. For
            // floor 15, the value 15 > 0 gives one digit and 15 / 10 = 1 > 0 gives two. A floor of
            // 0 breaks at once and is raised to one digit, so it shows as a single 0.
            int ketaWork = 0;
            int j = 1;
            foreach (UI_InGameTimeAttackRemainTimeNum obj in m_nowFloorNums)
            {
                int kingakuWork = (int)(Singleton<InGameManager>.I.TowerAttackFloorLevel);
                if (ketaWork > 0)
                {
                    kingakuWork /= j;
                }
                if (kingakuWork <= 0)
                {
                    break;
                }
                j *= 10;
                ketaWork++;
            }
            if (ketaWork < 1)
            {
                ketaWork = 1;
            }
            keta = ketaWork;
        }

        float setNumScale = 1.25f;
        Vector3 pos = new Vector3(0f, 0f, 0f);
        float nowFloorBaseX = pos.x;
        int i = 0;
        {

            int kingaku = (int)(0);
            int kingakuWork = (int)(0);

            int j = 1;
            foreach (UI_InGameTimeAttackRemainTimeNum obj in m_nowFloorNums)
            {
                if (keta > i)
                {
                    // Digit i is floor / 10^i mod 10, with j holding 10^i: floor 15 gives 5 at i 0
                    // and 1 at i 1.
                    kingakuWork = (int)(Singleton<InGameManager>.I.TowerAttackFloorLevel);
                    if (i > 0)
                    {
                        kingakuWork /= j;
                    }
                    kingaku = kingakuWork % 10;

                    obj.SetNum(kingaku);
                    obj.gameObject.SetActive(true);
                    obj.SetColor(setColor);
                    obj.transform.localScale = new Vector3(setNumScale, setNumScale, 1f);
                    // Place value runs right to left. With two digits the ones digit (i 0) sits at
                    // x 60 and the tens digit at x 30; with one digit the ones digit sits at x 30.
                    // pos.x is then set 25 past the ones digit, 85 in the two-digit case, which is
                    // where the slash goes.
                    obj.transform.localPosition = new Vector3(nowFloorBaseX + 30f * ((keta) - i), 3f, 0f);
                    if (i == 0)
                    {
                        pos.x = obj.transform.localPosition.x + 25f;
                    }
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
                j *= 10;
                i++;
            }
        }

        //----------------------------
        // 前のフロア表示の「/」
        //----------------------------
        Vector3 prev_slash_local_pos = spriteFloorSlash.transform.localPosition;
        spriteFloorSlash.color = setColor;
        // The slash takes that x and keeps its own y and z; the following step of 10 reserves its
        // width.
        spriteFloorSlash.transform.localPosition = new Vector3(pos.x, prev_slash_local_pos.y, prev_slash_local_pos.z);
        pos.x += 10f;   // 「/」の幅

        //----------------------------
        // 全体のフロア表示
        //----------------------------
        int keta2 = 0;
        {
            int ketaWork = 0;
            int j = 1;
            foreach (UI_InGameTimeAttackRemainTimeNum obj in m_totalFloorNums)
            {
                int kingakuWork = (int)(Singleton<InGameManager>.I.TowerAttackFloorLevelTotal);
                if (ketaWork > 0)
                {
                    kingakuWork /= j;
                }
                if (kingakuWork <= 0)
                {
                    break;
                }
                j *= 10;
                ketaWork++;
            }
            if (ketaWork < 1)
            {
                ketaWork = 1;
            }
            keta2 = ketaWork;
        }

        float setNumScale2 = 0.7f;
        // The total floor starts where the slash ended (95 in the two-digit example) and uses the
        // same 30-unit spacing, at scale 0.7 and y -7. A total of 20 puts the ones digit at 155
        // and the tens digit at 125, and pos.x becomes 170 for the unit sprite.
        float totalFloorBaseX = pos.x;
        {
            int i2 = 0;

            int kingaku2 = (int)(0);
            int kingakuWork2 = (int)(0);

            int j = 1;
            foreach (UI_InGameTimeAttackRemainTimeNum obj in m_totalFloorNums)
            {
                if (keta2 > i2)
                {
                    kingakuWork2 = (int)(Singleton<InGameManager>.I.TowerAttackFloorLevelTotal);
                    if (i2 > 0)
                    {
                        kingakuWork2 /= j;
                    }
                    kingaku2 = kingakuWork2 % 10;

                    obj.SetNum(kingaku2);
                    obj.gameObject.SetActive(true);
                    obj.SetColor(setColor);
                    obj.transform.localScale = new Vector3(setNumScale2, setNumScale2, 1f);
                    obj.transform.localPosition = new Vector3(totalFloorBaseX + 30f * (keta2 - i2), -7f, 0f);
                    if (i2 == 0)
                    {
                        pos.x = obj.transform.localPosition.x + 15f;
                    }
                }
                else
                {
                    obj.gameObject.SetActive(false);
                }
                j *= 10;
                i2++;
            }
        }

        //----------------------------
        // 後のフロア表示の「フロア」
        //----------------------------
        Vector3 prev_unit_local_pos = spriteFloorUnit.transform.localPosition;
        spriteFloorUnit.color = setColor;
        spriteFloorUnit.transform.localPosition = new Vector3(pos.x, prev_unit_local_pos.y, prev_unit_local_pos.z);
        pos.x += 10f;   // 「フロア」の幅

        //----------------------------
        // フロア表示位置調整
        //----------------------------
        Vector3 prev_tower_floor_local_pos = objFloorRoot.transform.localPosition;
        Vector3 prev_tower_floor_local_scale = objFloorRoot.transform.localScale;
        // Centres the group by moving the root left by half the laid-out width times its x scale:
        // a width of 180 at scale 1 gives x -90. This runs on every tween frame, so the position
        // follows the current floor values.
        objFloorRoot.transform.localPosition = new Vector3(-pos.x * 0.5f * prev_tower_floor_local_scale.x, prev_tower_floor_local_pos.y, prev_tower_floor_local_pos.z);
    }
}
