/*
 * Shows one decimal digit. SetNum swaps in the atlas sprite "battle_font_" plus the digit and
 * commits it, but only when the digit changes; SetColor tints the sprite.
 */
using UnityEngine;

public class UI_InGameTimeAttackRemainTimeNum : MonoBehaviour
{
    [HideInInspector]
    public UIPanel       panel; 

    [SerializeField]
    private exSprite       spriteNum;

    [HideInInspector]
    public System.Action   onComplete;
    private int currentNum;

    public enum PushedButton
    {
        Close,
        Option,
        Retire,
    }

    public void Open(System.Action inOnComplete)
    {
        this.onComplete = inOnComplete;
    }

    // Use this for initialization
    void Start() {
    }
    
    // Update is called once per frame
    void Update() {

    }

    public void SetNum(int num)
    {
        // The value is wrapped to its last digit, so 12 shows 2. Because currentNum starts at 0, a
        // first call with 0 returns early and leaves the prefab's own sprite.
        num %= 10;
        if(num == currentNum)
        {
            return;
        }
        currentNum = num;
        spriteNum.SetSprite(spriteNum.atlas, spriteNum.atlas.GetIndexByName("battle_font_" + num), false);
        spriteNum.Commit();
    }

    public void SetColor(Color color)
    {
        spriteNum.color = color;
    }

    public void Close(System.Action onComplete)
    {
        if(onComplete != null)
        {
            onComplete();
        }
    }
}
