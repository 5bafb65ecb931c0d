/*
 * Reads the device's GPS position once per request through Unity's location service and exposes it
 * with a status and an MD5 fingerprint. GetLocation starts a coroutine that zeroes the coordinates
 * and waits up to about ten seconds for the service to leave Initializing. It then records
 * TIME_OUT, FAILED or COMPLETE, stops the service and calls the optional callback on every path.
 * IsCompleted returns a coroutine that callers can yield on until the status leaves ACQUIRING. The
 * hash and option-text methods read whatever Latitude and Longitude currently hold.
 */
using System;
using System.Text;
using System.Collections;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// GPS測定
/// </summary>
public class LocationManager : Singleton<LocationManager>
{
    /// <summary>
    /// NONE means no request has run yet; ACQUIRING is the only state that keeps
    /// WaitCompleteAcquringLocation looping.
    /// </summary>
    public enum STATUS
    {
        NONE = -1,
        ACQUIRING = 0,
        TIME_OUT = 1,
        FAILED = 2,
        COMPLETE = 3,
    }

    /* ------------------------------------------------------------------------------------------*/
    /* PROPERTY
     */
    // 緯度
    [SerializeField]
    private float m_Latitude = 0f;
    // 経度
    [SerializeField]
    private float m_Longitude = 0f;
    // 進行ステータス
    [SerializeField]
    private STATUS m_CurrentStatus = STATUS.NONE;

    /* ------------------------------------------------------------------------------------------ */
    /* PUBLIC METHOD
     */
    /// <summary>
    /// 測定開始
    /// </summary>
    public void GetLocation(Action onComplete = null)
    {
        StartCoroutine(StartAcquiringLocation(onComplete));
    }

    /// <summary>
    /// 測定処理
    /// </summary>
    private IEnumerator StartAcquiringLocation(Action onComplete)
    {
        // Coordinates are zeroed first, so a failed or timed-out attempt never leaves an earlier
        // reading in place.
        this.Latitude = 0f;
        this.Longitude = 0f;
        this.CurrentStatus = STATUS.ACQUIRING;

        Input.location.Start();

        // Each loop pass waits one second, so ten passes give roughly a ten-second budget.
        int maxWait = 10;
        while ((Input.location.status == LocationServiceStatus.Initializing) && maxWait > 0)
        {
            yield return new WaitForSeconds(1f);
            maxWait--;
        }

        // maxWait reaches 0 only after all ten waits have run; if the service leaves Initializing
        // during the last wait, this branch still reports TIME_OUT.
        if (maxWait < 1)
        {
            Input.location.Stop();
            this.CurrentStatus = STATUS.TIME_OUT;

            if (onComplete != null)
            {
                onComplete();
            }

            yield break;
        }

        // Any status other than Running, such as Failed or Stopped, ends the attempt as FAILED.
        if (Input.location.status != LocationServiceStatus.Running)
        {
            Input.location.Stop();
            this.CurrentStatus = STATUS.FAILED;

            if (onComplete != null)
            {
                onComplete();
            }

            yield break;
        }

        this.Latitude = Input.location.lastData.latitude;
        this.Longitude = Input.location.lastData.longitude;

        // Stop is also called on the timeout and failure paths.
        Input.location.Stop();

        this.CurrentStatus = STATUS.COMPLETE;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// GPS測定が完了しているかどうか
    /// </summary>
    public YieldInstruction IsCompleted()
    {
        // Returning the Coroutine lets callers write yield return IsCompleted(); it ends at once
        // unless an acquisition is in progress.
        return StartCoroutine(WaitCompleteAcquringLocation());
    }

    /// <summary>
    /// GPS測定の完了を待つコルーチン
    /// </summary>
    private IEnumerator WaitCompleteAcquringLocation()
    {
        while (CurrentStatus == STATUS.ACQUIRING)
        {
            yield return new WaitForSeconds(1f);
        }
    }

    /* ------------------------------------------------------------------------------------------*/
    /* PROPERTY_ACCESS
     */
    /// <summary>
    /// ステータス
    /// </summary>
    public STATUS CurrentStatus
    {
        get { return m_CurrentStatus; }
        private set { this.m_CurrentStatus = value; }
    }

    /// <summary>
    /// 緯度
    /// </summary>
    public float Latitude
    {
        get { return m_Latitude; }
        private set { this.m_Latitude = value; }
    }

    /// <summary>
    /// 経度
    /// </summary>
    public float Longitude
    {
        get { return m_Longitude; }
        private set { this.m_Longitude = value; }
    }

    /// <summary>
    /// ハッシュ生成
    /// </summary>
    public string GenerateLocationDataHash()
    {
        // float.ToString uses the current culture, so 35.5 can become "35,5" on some devices and
        // change the hash. The two values are joined without a separator.
        string originalText = Latitude.ToString() + Longitude.ToString();
        byte[] srcBytes = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(originalText));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < srcBytes.Length; ++i)
        {
            // "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 becomes a
            // 32-character string.
            sb.Append(srcBytes[i].ToString("x2"));
        }
        return sb.ToString();
    }

    /// <summary>
    /// LocationManagerの選択肢テキスト生成
    /// </summary>
    public string GenerateLocationOption()
    {
        // Joins latitude, longitude and hash with colons, for example "35.5:139.7:" followed by
        // the 32 hex digits.
        return string.Format("{0}:{1}:{2}", Latitude, Longitude, GenerateLocationDataHash());
    }
}
