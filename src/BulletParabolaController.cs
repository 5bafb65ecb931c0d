/*
 * Flies a bullet on an arc under its own gravity to an end point, which is set explicitly or
 * derived from direction, distance and height offset. Setup stores gravity and apex height and
 * then computes the launch velocity. The end point and other setters must therefore run before
 * Setup. Update reads the end point, so Setup or SetEndPosition must run before the first Update.
 */
using UnityEngine;

public class BulletParabolaController : BulletController
{
  [SerializeField] private Vector3 DIRECTION;
  [SerializeField] private float   GRAVITY = 40.0f;
  [SerializeField] private float   HEIGHT  = 10.0f;
  [SerializeField] private float   DISTANCE = 5.0f;
  [SerializeField] private float   HEIGHT_OFFSET;
  [SerializeField] private Vector3 _startPos;
  [SerializeField] private Vector3? _endPos;

  protected override void Awake()
  {
    base.Awake();
    // The derived target is measured from the spawn position. The launch velocity, by contrast,
    // uses the position at Setup time.
    _startPos = myTransform.position;
  }

  private void SetInitialVelocity()
  {
    if ( !_endPos.HasValue )
    {
      // The target lies DISTANCE along DIRECTION, lowered by HEIGHT_OFFSET and clamped so that its
      // height is never below 0.
      Vector3 _goalPos = _startPos + DIRECTION * DISTANCE;
      // y switch
      float goalHeight;
      goalHeight = _goalPos.y - this.HEIGHT_OFFSET;
      if (goalHeight <= 0f)
      {
          goalHeight = 0f;
      }
      _endPos = new Vector3(_goalPos.x, goalHeight, _goalPos.z);
    }

    Vector3   v  = (_endPos.Value - myTransform.position);
    Vector3   vw = new Vector3(v.x, 0, v.z);
    float     distance = vw.magnitude;
    var fromHeight = myTransform.position.y;
    float height = fromHeight - _endPos.Value.y;

    // The apex is HEIGHT above the end point. vy1 is the upward speed needed from the start, vy2
    // is the speed falling from the apex to the end, and t is the total flight time. For example,
    // gravity 40, HEIGHT 10 and a drop of 1 give vy1 ≈ 26.8, vy2 ≈ 28.3 and t ≈ 1.38.
    float vy1 = Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT - height));
    float vy2 = Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT));
    float t   = ((vy1 + vy2) / GRAVITY);

    // The launch speed combines the horizontal speed distance / t with vy1. The angle r is
    // atan(vy1 / horizontal speed) in degrees, which tilts the flat direction about its
    // perpendicular horizontal axis.
    float vx = Mathf.Sqrt((distance / t * (distance / t)) + 2.0f * GRAVITY * (HEIGHT - height));
    float r = 180.0f / Mathf.PI * Mathf.Atan(t * Mathf.Sqrt(2.0f * GRAVITY * (HEIGHT - height)) / distance);
    Vector3 vo = vw.normalized;
    vo = (Quaternion.AngleAxis(r, Vector3.Cross(vo, Vector3.up)) * vo);
    Vector3 velocity = vo.normalized * vx;

    rigidbody.velocity = velocity;
  }

  protected override void Update()
  {
    CalcTime();
    // Once the bullet reaches the end height, it stops, levels its rotation and snaps to the end
    // point. Base Update is not called, so there is no forward speed and no timed sub bullets.
    if ( myTransform.position.y <= _endPos.Value.y )
    {
      rigidbody.velocity = Vector3.zero;
      myTransform.rotation = Quaternion.identity;
      myTransform.position = _endPos.Value;
    }
    else
    {
      // Gravity is applied by hand using Time.deltaTime, not the DeltaTime3D that CalcTime uses.
      rigidbody.velocity -= new Vector3( 0.0f, GRAVITY * Time.deltaTime, 0.0f );
    }
  }

  protected override void OnTriggerEnter(Collider collider)
  {
    // The invalid-stage filter is skipped here, so stage hits count on the main trigger.
    if ( !IsValidCollision( collider ) )
      return;
    
    base.OnHit(collider);
  }
  
  /// <summary>
  /// 発射角度を指定して発射
  /// </summary>
  /// <param name="gravity">重力</param>
  /// <param name="h">角度</param>
  public void Setup( float gravity, float h )
  {
    // The argument h becomes HEIGHT, the apex height above the end point.
    GRAVITY = gravity;
    HEIGHT = h;
    SetInitialVelocity();
  }

  /// <summary>
  /// 終了座標をセットする
  /// </summary>
  public void SetEndPosition(Vector3 endPos)
  {
    // Takes effect only if it is set before Setup computes the velocity.
    _endPos = endPos;
  }

  public void SetDistance(float distance)
  {
    DISTANCE = distance;
  }

  public void SetDirection(Vector3 direction)
  {
    DIRECTION = direction;
  }

  public void SetHeightOffset(float heightOffset)
  {
    HEIGHT_OFFSET = heightOffset;
  }
}
