/*
 * Makes each listed radiation primitive flicker by scaling its material alpha with Perlin noise.
 * Start gives each light random noise offsets and records its material colour as the base. Update
 * moves each light along the noise y axis by 3D delta time and sets alpha to base alpha × noise ×
 * the shared alpha. For example, a base alpha of 0.8, noise of 0.5 and alpha of 1 give 0.4.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sunlight : MonoBehaviour {
	public List<LightTex> lights = new List<LightTex>();

	/// <summary>
	/// A shared multiplier applied to the flicker of every light in the list.
	/// </summary>
	public float alpha = 1.0f;

	[System.Serializable]
	public class LightTex {
		public RadiationPrimitive radiation = null;

		public Color startColor;

		public Vector2 noiseScale	= Vector2.zero;
		public Vector2 noiseAlpha	= Vector2.zero;
	}

	// Use this for initialization
	void Start () {
		foreach(LightTex light in lights) {
            light.noiseScale = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
            light.noiseAlpha = new Vector2(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));

            // The base colour is read once here, so later changes to the material colour made
            // elsewhere are overwritten on the next Update.
            light.startColor = light.radiation.renderer.material.color;
		}
		
	}
	
	// Update is called once per frame
	void Update () {
		foreach(LightTex light in lights) {
			light.noiseAlpha.y += Singleton<TimeManager>.I.DeltaTime3D;
			light.radiation.renderer.material.color = 
				new Color(
					light.startColor.r, 
					light.startColor.g, 
					light.startColor.b,
					light.startColor.a * Mathf.PerlinNoise(light.noiseAlpha.x, light.noiseAlpha.y) * alpha
				);
		}
	}
}
