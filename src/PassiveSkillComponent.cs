/*
 * MonoBehaviour base with empty virtual Unity callbacks that passive-skill components override
 * selectively.
 */
using UnityEngine;

public class PassiveSKillComponent : MonoBehaviour
{
	protected virtual void Awake()
	{
		
	}
	
	protected virtual void Start()
	{
		
	}
	
	protected virtual void Update()
	{
		
	}
	
	protected virtual void OnEnable()
	{
		
	}
	
	protected virtual void OnDisable()
	{
		
	}
}
