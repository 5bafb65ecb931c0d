/*
 * Animates a numeric counter made of per-digit sprites toward a target value. SetEndValue clamps
 * the target, picks a step size and can pop the icon's scale. Update then advances the shown value
 * each frame and redraws digit and comma sprites only when that value changed.
 */
using UnityEngine;
using System.Collections.Generic;

// アイテムの数表示、アニメーションするので使いやすいようにここに書く
public class UI_ItemIcon : MonoBehaviour
{
    [SerializeField]
    protected GameObject icon;
    [SerializeField]
    protected List<exSprite> m_Numbers;
    [SerializeField]
    protected List<exSprite> m_Commas;
    [SerializeField]
    protected Color color;
    protected int nowNum;
    protected int endNum;
    protected int addNum;
    /// <summary>
    /// -1 never equals a shown value, so the first Update always draws the digits.
    /// </summary>
    protected int oldNum = -1;

    // 表示する値
    public void SetEndValue(int value) {
        // 最大表示値を制限
        int limit_num = (int)(Mathf.Pow(10, m_Numbers.Count)) - 1;
        value = Mathf.Min(value, limit_num);
        if(endNum != value){
            endNum = value;
            int remainder = endNum - nowNum;
            if (remainder > 0) {
                // The step aims for about 30 frames: going from 0 to 100 gives 3 per frame, and
                // Update clamps the last step to 100. When the target is below the shown value,
                // the step is kept and Update leaves nowNum unchanged.
                addNum = Mathf.Max(1,remainder / 30);
            }
            if (GlobalDataManager.I.m_Config.IsRenderingAll) {
                icon.transform.localScale = Vector3.one * 1.5f;
                iTween.ScaleTo(icon.gameObject, iTween.Hash("scale",Vector3.one,"time",0.5f));
            }
        }
    }

    //　アニメーションしながら数字を進める
    private void Update() {
        if ((this.endNum > this.nowNum)) {
            this.nowNum += this.addNum;
            if ((this.nowNum > this.endNum)) {
                this.nowNum = this.endNum;
            }
        }

        if (this.oldNum != this.nowNum) {
            int rest = this.nowNum;
            for (int i = 0; (i < this.m_Numbers.Count); i++)
            {
                exSprite number = this.m_Numbers[i];
                int digit = (rest % 10);
                // m_Numbers[0] is the ones digit. Higher digits are hidden once the remaining
                // value is 0, while index 0 always shows, so zero appears as a single 0. For 1205
                // with five sprites, indexes 0 to 3 show 5, 0, 2 and 1, and index 4 is hidden.
                if (i == 0 || rest > 0) {
                    number.gameObject.SetActive(true);
                    number.SetSprite(number.atlas, number.atlas.GetIndexByName("battle_font_" + digit), false);
                    number.Commit();
                } else {
                    number.gameObject.SetActive(false);
                }
                rest /= 10;
            }

            rest = this.nowNum;
            for (int i = 0; (i < this.m_Commas.Count); i++) {
                exSprite comma = this.m_Commas[i];
                // Comma i shows once the value reaches 1000^(i+1), so 1205 shows only the first
                // comma.
                comma.gameObject.SetActive(rest >= 1000);
                rest /= 1000;
            }
            this.oldNum = this.nowNum;
        }
    }
}
