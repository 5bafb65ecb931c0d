using UnityEngine;

    /// <summary>
    /// 当たり検知クラス.
    /// </summary>
public class HitListener : MonoBehaviour
{
    // 持ち主.
    private Character sendCharacter;

    private void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {
    }

    /// <summary>
    /// 所有者を設定.
    /// </summary>
    public void SetSendCharacter(Character chara)
    {
        sendCharacter = chara;
    }

    /// <summary>
    /// 圏内入ったら.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        // Hits before SetSendCharacter are ignored. This GameObject is passed so the character
        // knows which part was hit.
        if (sendCharacter != null)
        {
            sendCharacter.BeHurt(this.gameObject, collider.GetComponent<AttackCollision>());
        }
    }
}
