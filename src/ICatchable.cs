using UnityEngine;

public interface ICatchable
{
}
