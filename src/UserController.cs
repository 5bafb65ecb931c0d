using UnityEngine;

public class UserController : UserControllerBase
{
}
