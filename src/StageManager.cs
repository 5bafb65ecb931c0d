using UnityEngine;
using System.Collections.Generic;

public class StageManager : Singleton<StageManager>
{
}
