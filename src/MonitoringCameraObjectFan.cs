/*
 * Swings the camera back and forth around its up axis. Start turns the rest pose by half of
 * baseAngle, and tmpAngle then eases between 0 and -baseAngle, so the sweep is centred on the
 * original facing. Even rotationCount values head toward -baseAngle and odd values head back to 0.
 */
using UnityEngine;

public class MonitoringCameraObjectFan : MonitoringCameraObjectBase
{	
	[SerializeField]
	private Quaternion targetRotate;

	[SerializeField]
	private int rotationCount = 0;

	[SerializeField]
	private float tmpAngle = 0;

	[SerializeField]
	private float baseAngle = 30f;

	public float delay = 0.5f;

	public override void SetupQuestData(InGameManager.PlacementObject data)
	{
		base.SetupQuestData(data);

		var po = (this.baseData as InGameManager.PlacementObject);
		if (po == null) {
			return;
		}

		if (po.generateData == null) {
			return;
		}

		if (po.generateData.dropValue1 > 0) {
			this.baseAngle = po.generateData.dropValue1;
		}
	}

	protected override void Start()
	{
		base.Start();
		this.startRotation = this.myTransform.rotation = this.startRotation * Quaternion.AngleAxis(this.baseAngle / 2f, this.myTransform.up);
	}

	protected override void UpdateAngleArea()
	{
		base.UpdateAngleArea();

		// t is a per-frame Lerp fraction. For example, speed 3.5, delay 0.5 and a delta of 0.016
		// give 0.028. Because Lerp only approaches its target, each half-swing ends when Util.Ftoi
		// of the remaining gap passes the test below.
		float t = this.speed * Singleton<TimeManager>.I.DeltaTime3D * this.delay;

		if (this.rotationCount % 2 == 0)
		{
			this.tmpAngle = Mathf.Lerp(this.tmpAngle, -this.baseAngle, t);
			this.myTransform.rotation = startRotation * Quaternion.AngleAxis(this.tmpAngle, this.myTransform.up);
	        
			if (Util.Ftoi(this.baseAngle + this.tmpAngle) <= 0) {
				this.rotationCount++;
			}
		}
		else
		{
			this.tmpAngle = Mathf.Lerp(this.tmpAngle, 0, t);
			myTransform.rotation = startRotation * Quaternion.AngleAxis(this.tmpAngle, this.myTransform.up);
			
			if (Util.Ftoi(this.tmpAngle) >= 0) {
				this.rotationCount++;
			}
		}
	}
}
