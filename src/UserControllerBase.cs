using UnityEngine;

public class UserControllerBase : ControllerBase
{
}
