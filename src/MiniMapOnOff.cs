using UnityEngine;

public class MiniMapOnOff : MonoBehaviour {

	/// <summary>
	/// Minimap object and its frame, assigned in the inspector.
	/// </summary>
	public GameObject miniMap;
    public GameObject frame;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	private void OnClick(GameObject obj)
	{

	}
}
