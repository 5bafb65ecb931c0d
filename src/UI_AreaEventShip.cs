using UnityEngine;

/// <summary>
/// UI イベント船の演出
/// </summary>
public class UI_AreaEventShip : MonoBehaviour
{
    private float timer       = 0.0f;
    private Vector3 localBasePos;

    // Use this for initialization
    private void Start()
    {
        localBasePos = transform.localPosition;
    }

    // Update is called once per frame
    private void Update()
    {
        // Bobs along local z with amplitude 1, giving sin(timer·π) with one cycle every 2 seconds.
        // Subtracting 360, a multiple of the period, wraps the timer without a jump.
        transform.localPosition = localBasePos + new Vector3(0.0f, 0.0f, Mathf.Sin((Mathf.PI / 180.0f) * timer * 180.0f ) * 1.0f );

        timer += Singleton<TimeManager>.I.DeltaTime3D;
        if( timer > 360.0f )
        {
            timer -= 360.0f;
        }
    }
}
