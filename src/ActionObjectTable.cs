using UnityEngine;
using System.Collections.Generic;

public class ActionObjectTable : UnityEngine.Object
{
}
