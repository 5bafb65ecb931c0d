/*
 * Runs a falling eraser that arms its BoxCollider once it drops below a height. When it touches a
 * Player or Friend, it plays a break effect on that collider and pushes its parent away for a
 * short time.
 */
using UnityEngine;

public class Kokubankeshi : MonoBehaviour
{
    public EffectController breakEffect;
    public GameObject trapEffect;
    public float hitTimer = 0.0f;
    public Vector3 hitVector = new Vector3(0.1f, 1f, 0.1f);
    public float hitSpeed = 0.1f;
    public float hitSpeedTime = 0.2f;
    private int breakEffectId = 1736;

    private bool isAttacked = false;
    private bool enable = false;


    //エフェクトを再生
    public void PlayBreakEffect(Transform transform)
    {
        Transform _transform = transform;
        breakEffect = Singleton<EffectManager>.I.Create(breakEffectId, _transform);
        if (breakEffect != null)
        {
            breakEffect.Parent = _transform;
            breakEffect.LocalPosition = Vector3.zero;
            breakEffect.LocalScale = Vector3.one;
            breakEffect.isDependRotation = false;
        }
    }

    void Update()
    {
        // Arms the collider once, only while y is below 2.5 and nothing has been hit yet.
        if(transform.position.y < 2.5f && !enable && !isAttacked)
        {
            GetComponent<BoxCollider>().enabled = true;
            enable = true;
        }

        if(isAttacked)
        {
            hitTimer += Singleton<TimeManager>.I.DeltaTime3D;
            if(hitTimer < hitSpeedTime)
            {
                // Moves by hitVector * hitSpeed each frame. With the defaults the parent shifts
                // (0.01, 0.1, 0.01) per frame for 0.2 seconds, so the total distance depends on
                // frame rate.
                transform.parent.transform.localPosition += hitVector * hitSpeed;
            }
        }
    }

    protected void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == LayerMask.NameToLayer("Player") || collider.gameObject.layer == LayerMask.NameToLayer("Friend"))
        {
            if (collider.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                InGameManager.Result result = Singleton<InGameManager>.I.result;
                ++result.TotalDamageNumFromPlacementObject;

                Singleton<SoundManager>.I.Play(SoundManager.SE.kokubankeshi, false, 0.0f);

                // Only a Player hit counts toward the result and disables the collider; a Friend
                // hit leaves it enabled.
                GetComponent<BoxCollider>().enabled = false;
            }

            PlayBreakEffect(collider.transform);
            isAttacked = true;
        }
    }
}
