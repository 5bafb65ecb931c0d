using UnityEngine;

/// <summary>
/// Base of the components that hold a shared queue of operations, such as CoopOperationQueue.
/// </summary>
public class OperationQueue : MonoBehaviour
{
}
