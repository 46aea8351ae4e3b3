/*
 * Drives a sky rig from one skyProgress value between 0 and 1, also in the editor. A sky camera
 * renders the Sky layer into a render texture handed to skyRTMaterial. It is found as an object
 * named SkyCam or created as a child. Each late update it copies the main camera's rotation and
 * field of view, and rebuilds the texture when resolution or aspect changes. The same progress
 * drives several things: fog, dome tint and spin, celestial body positions, light colours and
 * intensities, the single shadow-casting light, and trilight ambient. Static methods set or ease
 * progress on the instance that last ran Awake.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

[ExecuteInEditMode]
public class Skydome : MonoBehaviour {

	/// <summary>
	/// Static, so a new fade stops the previous one before starting.
	/// </summary>
	private static Coroutine fadeRoutine;
	private static float fadeVelocity;

	Camera _skyboxCam;
	/// <summary>
	/// Finds or creates the sky camera on first access.
	/// </summary>
	Camera skyboxCam {
		get {
			if(_skyboxCam == null)
			{
				_skyboxCam = SetupCamera();
			}
			return _skyboxCam;
		}
	}
	RenderTexture skyRenderTex;
	Resolution lastTexResolution;
	float lastTexAspect;

	public float spinMultiplier = 1;

	[Range(0,1)]
	public float skyProgress;
	public Gradient fogCycle = new Gradient();
	public FogVolume ambientFog;
	[Range(0,2)]
	public float ambientIntensity = 0.1f;
	public Gradient skyAmbience = new Gradient();
	public Gradient equatorAmbience = new Gradient();
	public Gradient groundAmbience = new Gradient();

	public List<Dome> domeObjects;
	public List<CelestialBody> celestialBodies;
	public List<SkydomeLight> lights;
	public Material skyRTMaterial;

	void Awake()
	{
		instance = this;
		skyRTMaterial = Resources.Load<Material>("SkyRenderTexture/SkyRTMaterial");//Nonnull refs, assume done before play

	}

	private static Skydome instance = null;

	void OnEnable ()
	{
		if(skyboxCam == null)
		{
			SetupCamera();
		}

		if(domeObjects == null)
			domeObjects = new List<Dome>();
		if(celestialBodies == null)
			celestialBodies = new List<CelestialBody>();
		if(lights == null)
			lights = new List<SkydomeLight>();

		// When no domes are set, fills them from the first five children, so the object needs at
		// least five child transforms.
		if(domeObjects.Count == 0)
		{
			for(int i = 0; i < 5; i ++)
			{
				var child = transform.GetChild(i);
				if(i < domeObjects.Count && domeObjects[i] != null)
				{
					domeObjects[i].GameObject = child.gameObject;
					domeObjects[i].Renderer = child.GetComponent<Renderer>();
				}
				else
				{
					domeObjects.Add(new Dome() {
						Renderer = child.GetComponent<Renderer>(),
						GameObject = child.gameObject
					});
				}
			}
		}

		for(int i = 0; i < lights.Count; i ++)
		{
			if(lights[i].lightSource != null && lights[i].lightSource.shadows != LightShadows.None)
			{
				lights[i].lightSource.shadowResolution = LightShadowResolution.FromQualitySettings;
			}
		}

		// Reuses any texture already on the camera and regenerates it at the current size. It
		// assigns the texture back because GenerateSkyPlaneTexture may have created a new one.
		skyRenderTex = skyboxCam.targetTexture;
		GenerateSkyPlaneTexture();
		skyboxCam.targetTexture = skyRenderTex;
	}
	
	void LateUpdate ()
	{
		if(Camera.main != null)
		{
			skyboxCam.transform.rotation = Camera.main.transform.rotation;
			skyboxCam.fieldOfView = Camera.main.fieldOfView;

			// Rebuilds when the resolution changes or the main camera aspect drifts by more than
			// 0.01.
			if(Screen.currentResolution.width != lastTexResolution.width || Screen.currentResolution.height != lastTexResolution.height || Math.Abs(lastTexAspect - Camera.main.aspect) > 0.01f)
			{
				GenerateSkyPlaneTexture();
			}
		}

		if(ambientFog != null)
		{
			Color fogCol = fogCycle.Evaluate(skyProgress);
			ambientFog.FogColor = fogCol;
			// Fog alpha maps to visibility: alpha 0 gives 1000 and alpha 1 gives 50.
			ambientFog.Visibility = 1000f - fogCol.a * 950f;
		}

		for(int i = 0; i < domeObjects.Count; i ++)
		{
			domeObjects[i].Rotation += 1f * domeObjects[i].RotationSpeed * Time.deltaTime * spinMultiplier;
			domeObjects[i].Color = domeObjects[i].ColorCycle.Evaluate(skyProgress);
		}

		// Peaks at 1 when progress is 0.5 and falls to 0 at both ends. At 0.25 the first step
		// gives 0.5, the second 0.75, and squaring gives 0.5625.
		float stretchScale = 1 - Math.Abs(skyProgress - 0.5f) * 2;
		stretchScale = 1 - ((1 - stretchScale) * (1 - stretchScale));
		stretchScale *= stretchScale;

		for(int i = 0; i < celestialBodies.Count; i ++)
		{
			if(celestialBodies[i].gameObject != null)
			{
				// A body with no keys gets one forward direction, so the indexing below always has
				// a valid entry.
				if(celestialBodies[i].positions.Count < 1)
					celestialBodies[i].positions.Add(Vector3.forward);
				//normalize all the values
				for(int p = 0; p < celestialBodies[i].positions.Count; p ++)
				{
					celestialBodies[i].positions[p] = celestialBodies[i].positions[p].normalized;
				}

				// Spreads progress over the key segments. With 3 keys and progress 0.75, it gets
				// 1.5, so it slerps keys 1 and 2 at 0.5. At progress 1, index1 is the last key and
				// index2 clamps to it.
				float progress = skyProgress * (celestialBodies[i].positions.Count - 1);
				int index1 = (int)progress;
				int index2 = Mathf.Clamp (index1 + 1, 0, celestialBodies[i].positions.Count - 1);

				progress -= index1;

				Vector3 pos = Vector3.Slerp(celestialBodies[i].positions[index1], celestialBodies[i].positions[index2], progress);
				// Pulls the direction toward a copy with y squashed to 60%. The pull is weighted
				// by hugHorizon and by stretchScale, which peaks at mid progress.
				pos = Vector3.Lerp(pos, new Vector3(pos.x, pos.y * 0.6f, pos.z).normalized, stretchScale * celestialBodies[i].hugHorizon);

				pos *= celestialBodies[i].distanceFromCamera;

				celestialBodies[i].gameObject.transform.position = transform.position + pos;
			
				if(celestialBodies[i].faceObject != null)
				{
					celestialBodies[i].gameObject.transform.rotation = Quaternion.LookRotation(celestialBodies[i].faceObject.transform.position - celestialBodies[i].gameObject.transform.position);
				}
			}
		}
	
		// Starts past the end to mean no directional light was found.
		int indexOfCurrentShadowLight = lights.Count;
		
		float currentHighestLight = -1;
		for(int i = 0; i < lights.Count; i ++)
		{
			if(lights[i].lightSource != null)
			{
				lights[i].lightSource.color = lights[i].lightColor.Evaluate(skyProgress);
				lights[i].lightSource.intensity = lights[i].lightIntensity.Evaluate(skyProgress);
				lights[i].lightSource.enabled = (lights[i].lightIntensity.Evaluate(skyProgress) > 0.04f);
				// All shadows are switched off here. Only the brightest directional light gets
				// soft shadows back below, and its colour also becomes the flat ambient light.
				lights[i].lightSource.shadows = LightShadows.None;
				if (lights[i].lightSource.type == LightType.Directional && lights[i].lightSource.intensity > currentHighestLight) {
					indexOfCurrentShadowLight = i;
					currentHighestLight = lights[i].lightSource.intensity;
				}
			}
		}
		
		if (indexOfCurrentShadowLight < lights.Count) {
			lights[indexOfCurrentShadowLight].lightSource.shadows = LightShadows.Soft;
			RenderSettings.ambientLight = lights[indexOfCurrentShadowLight].lightSource.color;
		}

		// These colours only apply when the scene uses trilight ambient mode.
		if(RenderSettings.ambientMode == UnityEngine.Rendering.AmbientMode.Trilight)
		{
			RenderSettings.ambientSkyColor = skyAmbience.Evaluate(skyProgress) * ambientIntensity;
			RenderSettings.ambientEquatorColor = equatorAmbience.Evaluate(skyProgress) * ambientIntensity;
			RenderSettings.ambientGroundColor = groundAmbience.Evaluate(skyProgress) * ambientIntensity;
		}
	}

	private Camera SetupCamera()
	{
		// Reuses any active object named SkyCam before creating a child. The camera settings below
		// are applied only when a Camera component has to be added.
		var camObj = GameObject.Find("SkyCam");
		if(camObj == null)
		{
			camObj =  new GameObject("SkyCam");
			camObj.transform.parent = transform;
			camObj.transform.localPosition = Vector3.zero;
			camObj.layer = LayerMask.NameToLayer("Sky");
		}
		
		Camera camera = camObj.GetComponent<Camera>();
		if(camera == null)
		{
			camera = camObj.AddComponent<Camera>();
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.farClipPlane = 25;
			camera.nearClipPlane = 0.05f;
			camera.cullingMask = 1 << LayerMask.NameToLayer("Sky");
			camera.depth = -1;
			camera.renderingPath = RenderingPath.DeferredShading;
			camera.hdr = true;
		}

		return camera;
	}

	void GenerateSkyPlaneTexture()
	{
		if(Camera.main == null)
		{
			return;
		}

		// A created render texture cannot change size or format, so it is released before being
		// reconfigured and created again.
		if(skyRenderTex == null)
		{
			skyRenderTex = new RenderTexture(Screen.currentResolution.width, Screen.currentResolution.height, 0);
		}
		
		if(skyRenderTex.IsCreated())
		{
			skyRenderTex.DiscardContents();
			skyRenderTex.Release();
		}


		skyRenderTex.dimension = UnityEngine.Rendering.TextureDimension.Tex2D;
		skyRenderTex.format = RenderTextureFormat.ARGBHalf;
		// Height is 60% of the screen resolution and width follows the main camera aspect. For
		// example, 1080 high at 16:9 gives 648 by 1152.
		skyRenderTex.height = (int)(Screen.currentResolution.height * 0.6f);
		skyRenderTex.width = (int)(skyRenderTex.height * Camera.main.aspect);

		skyRenderTex.depth = 0;
		skyRenderTex.filterMode = FilterMode.Bilinear;
		skyRenderTex.anisoLevel = 0;
		skyRenderTex.antiAliasing = 1;
		skyRenderTex.generateMips = false;
		skyRenderTex.useMipMap = false;
		skyRenderTex.wrapMode = TextureWrapMode.Clamp;
		skyRenderTex.Create();

		skyboxCam.aspect = Camera.main.aspect;


		skyRTMaterial.SetTexture("_MainTex", skyRenderTex);
		lastTexAspect = Camera.main.aspect;
		// Stored for the change check in LateUpdate.
		lastTexResolution = Screen.currentResolution;

	}

	public static void SetSkyProgress(float setTo)
	{
		if(instance != null)
		{
			instance.skyProgress = setTo;
		}
	}

	public static void FadeSkyProgress(float fadeTo, float inTime)
	{
		if(instance != null)
		{
			// Only forward fades run. A target at or below the current progress is ignored.
			if(fadeTo <= instance.skyProgress)
				return;
			
			if(fadeRoutine != null)
			{
				instance.StopCoroutine(fadeRoutine);
			}
			fadeRoutine = instance.StartCoroutine(instance.FadeProgressRoutine(fadeTo, inTime));
		}
	}

	IEnumerator FadeProgressRoutine(float fadeTo, float inTime)
	{
		float startTime = Time.time;
		float goalTime = Time.time + inTime;
		float originalValue = skyProgress;


		float eConst = 2.71828f;
		while(Time.time < goalTime)
		{
			// Eases with tanh(7·(t−0.5)) mapped to 0..1, then averaged with t weighted twice. At
			// t=0.5 this gives 0.5, and at t=0 about 0.0003, which softens the curve's ends.
			float percent = (Time.time - startTime) / inTime;
			float f = (percent - 0.5f) * 7;
			float numerator = (Mathf.Pow(eConst, f) - Mathf.Pow(eConst, -f));
			float denominator = (Mathf.Pow(eConst, f) + Mathf.Pow(eConst, -f));
			f = numerator / denominator;
			f = 0.5f + f * 0.5f;
			f = (f + percent + percent) * 0.33333f;

			skyProgress = Mathf.Lerp(originalValue, fadeTo, f);

			yield return new WaitForEndOfFrame();
		}

		// Snaps to the exact target, since the last frame usually stops short.
		skyProgress = fadeTo;
		fadeVelocity = 0;
		yield break;
	}
}

[Serializable]
public class Dome
{
	public GameObject GameObject;
	public Renderer Renderer;
	public float RotationSpeed;
	public Gradient ColorCycle = new Gradient();
	public string colorName = "_TintColor";

	public string Name
	{
		get { return GameObject.name; }
	}

	/// <summary>
	/// Uses sharedMaterial, so every renderer sharing that material changes tint together.
	/// </summary>
	public Color Color
	{
		get
		{
			return Renderer.sharedMaterial.GetColor(colorName);
		}
		set
		{
			Renderer.sharedMaterial.SetColor(colorName, value);
		}
	}

	public float Rotation
	{
		get
		{
			return GameObject.transform.rotation.eulerAngles.y % 360;
		}
		set
		{
			// Keeps the dome tilted at −90° on x, written as 270, and sets the spin on y.
			GameObject.transform.rotation = Quaternion.Euler(new Vector3(-90 + 360, value, 0));
		}
	}
}

[Serializable]
public class CelestialBody
{
	public GameObject gameObject;
	public GameObject faceObject;
	[Range(0,1)]
	public float hugHorizon;
	/// <summary>
	/// LateUpdate normalizes these every frame, so only their directions matter.
	/// </summary>
	public List<Vector3> positions = new List<Vector3>();
	public float distanceFromCamera = 10;
}

[Serializable]
public class SkydomeLight
{
	public Light lightSource;
	public Gradient lightColor;
	public AnimationCurve lightIntensity = new AnimationCurve();
}
