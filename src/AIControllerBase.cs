using UnityEngine;

public class AIControllerBase : ControllerBase
{
}
