/*
 * The drawing settings: the graphics mode and frame rate from the option screen, the light
 * direction of the character screens, the light maps of the field and the cube maps that some
 * monsters reflect. Nothing is drawn in this build; the settings are kept and the frame rate is
 * applied.
 */
using UnityEngine;

public class GraphicsManager : Singleton<GraphicsManager>
{
	/// <summary>
	/// 武器のシェーダー
	/// </summary>
	public enum ShaderType
	{
		Default = 0,
		Toon = 1,
	}

	public Cubemap defaultReflectCubeMap;
	public Cubemap defaultRefractCubeMap;

	public Vector4 lightDirection { get; set; }

	/// <summary>
	/// The field's light maps (none while no field is shown).
	/// </summary>
	public Texture2D LightMapNear { get; private set; }
	public Texture2D LightMapFar { get; private set; }

	public bool IsToonRenderesMaterial(Material material)
	{
		return material != null && material.shader != null && material.shader.name.Contains("Toon");
	}

	/// <summary>
	/// 推奨設定. The recommended setting is the quality mode.
	/// </summary>
	public void RecommendSetting()
	{
		Singleton<GlobalDataManager>.I.m_Config.graphicsMode = ConfigModel.Param.GraphicsModeType.Quality;
		OnChangeGraphicsMode();
	}

	public void OnChangeGraphicsMode()
	{
		Application.targetFrameRate = Singleton<GlobalDataManager>.I.m_Config.GetTargetFrameRate();
	}

	public void SetupLightMapTexture(Texture2D near, Texture2D far)
	{
		LightMapNear = near;
		LightMapFar = far;
	}
}
