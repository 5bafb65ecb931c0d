using UnityEngine;

public class CoopOperationQueue : OperationQueue
{
    // 共有インスタンス
    private static CoopOperationQueue _sharedQueue = null;

    /// <summary> 
    /// 共有インスタンス
    /// </summary>
    public static CoopOperationQueue SharedQueue { get { return _sharedQueue; } }

    /// <summary> 
    /// (unity msg) 起動直後に呼ばれる
    /// </summary>
    private void Awake()
    {
        // Points the shared instance at this component; SharedQueue stays null until an Awake
        // runs, and a later Awake replaces it.
        _sharedQueue = GetComponent<CoopOperationQueue>();
    }
}
