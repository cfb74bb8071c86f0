/*
 * Scene root of the DorsaVel UI: it holds the camera, root canvas, screen adaption, module parents
 * and the template widgets the manager clones. Init registers this as the static instance and
 * keeps it across scene loads in play mode. It also asks the adaption to fit the canvas to the
 * standard resolution, which gives Width and Height. SetCameraTexure can freeze the camera image
 * into a cached texture shown behind the UI through the blur material.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Plugin;

namespace DorsaVel {
	/// <summary>
	/// Awake, and so Init, also runs in the editor, which is why Init checks Application.isPlaying
	/// before calling DontDestroyOnLoad.
	/// </summary>
	[ExecuteInEditMode]
	public class DorsaVelRoot : MonoBehaviour {

		/// <summary>
		/// Share of the screen resolution used for camera snapshot textures. Example: a 1080x1920
		/// screen at 0.8 gives 864x1536.
		/// </summary>
		[SerializeField, Range(0, 1)] float m_CameraTextureScale = 0.8f;
		[SerializeField] int m_StandardWidth = 750;
		[SerializeField] int m_StandardHeight = 1334;

		[SerializeField] UIAdaption m_Adaption;
		[SerializeField] Camera m_Camera;
		[SerializeField] DorsaVelCanvas m_Canvas;
		[SerializeField] DorsaVelTexture m_CameraTexture;

		[SerializeField] DorsaVelRect m_WindowBase;
		[SerializeField] DorsaVelRect m_CachedMoudles;

		[SerializeField] DorsaVelRect m_RectWidget;
		[SerializeField] DorsaVelEmpty m_EmptyWidget;
		[SerializeField] DorsaVelRadarChart m_RadarChartWidget;
		[SerializeField] DorsaVelActor m_ActorWidget;
		[SerializeField] DorsaVelCanvas m_CanvasWidget;
		[SerializeField] DorsaVelImage m_ImageWidget;
		[SerializeField] DorsaVelTexture m_TextureWidget;
		[SerializeField] DorsaVelText m_TextWidget;
		[SerializeField] DorsaVelImageText m_ImageTextWidget;
		[SerializeField] DorsaVelInput m_InputWidget;
		[SerializeField] DorsaVelScrollbar m_ScrollbarWidget;
		[SerializeField] DorsaVelSlider m_SliderWidget;
		[SerializeField] DorsaVelScrollView m_ScrollViewWidget;


		[NonSerialized]
		Material m_CameraTextureMaterial = null;
		static DorsaVelRoot m_Inst;
		public static DorsaVelRoot Inst {
			get {
				return m_Inst;
			}
		}


		[NonSerialized]
		int m_ScreenWidth = 750;
		[NonSerialized]
		int m_ScreenHeight = 1334;
		public int StandardWidth {
			get {
				return m_StandardWidth;
			}
		}
		public int StandardHeight {
			get {
				return m_StandardHeight;
			}
		}
		public Camera Camera {
			get {
				return m_Camera;
			}
		}

		public GameObject CachedRootObj { get; private set; }
		public DorsaVelCanvas RootCanvas {
			get {
				return m_Canvas;
			}
		}

		public DorsaVelRect WindowBase {
			get {
				return m_WindowBase;
			}
		}

		public DorsaVelRect CachedMoudles {
			get {
				return m_CachedMoudles;
			}
		}

		public DorsaVelRect RectWidget {
			get {
				return m_RectWidget;
			}
		}

		public DorsaVelEmpty EmptyWidget {
			get {
				return m_EmptyWidget;
			}
		}

		public DorsaVelRadarChart RadarChartWidget {
			get {
				return m_RadarChartWidget;
			}
		}

		public DorsaVelActor ActorWidget {
			get {
				return m_ActorWidget;
			}
		}

		public DorsaVelCanvas CanvasWidget {
			get {
				return m_CanvasWidget;
			}
		}

		public DorsaVelImage ImageWidget {
			get {
				return m_ImageWidget;
			}
		}

		public DorsaVelTexture TextureWidget {
			get {
				return m_TextureWidget;
			}
		}

		public DorsaVelText TextWidget {
			get {
				return m_TextWidget;
			}
		}

		public DorsaVelImageText ImageTextWidget {
			get {
				return m_ImageTextWidget;
			}
		}

		public DorsaVelInput InputWidget {
			get {
				return m_InputWidget;
			}
		}

		public DorsaVelScrollbar ScrollbarWidget {
			get {
				return m_ScrollbarWidget;
			}
		}

		public DorsaVelSlider SliderWidget {
			get {
				return m_SliderWidget;
			}
		}

		public DorsaVelScrollView ScrollViewWidget {
			get {
				return m_ScrollViewWidget;
			}
		}

		/// <summary>
		/// Set only by Init from the adaption output. GetAnchorPos uses half of Size.
		/// </summary>
		public float Width { get; private set; }
		public float Height { get; private set; }
		public Vector2 Size {
			get {
				return new Vector2(Width, Height);
			}
		}

		[NonSerialized]
		Dictionary<string, RenderTexture> m_RenderTextures = new Dictionary<string, RenderTexture>(1);
		/// <summary>
		/// Hiding only deactivates the display widget and keeps the cached textures. Showing with a
		/// key that has no live texture creates one and renders into it. An existing one is
		/// re-rendered only when needRender is true.
		/// </summary>
		public void SetCameraTexure(string key, bool isShow, bool needRender) {
			if (isShow) {
				if (m_CameraTextureMaterial == null)
					m_CameraTextureMaterial = DorsaVelManager.Operator.BlurMaterial;

				m_CameraTexture.Material = m_CameraTextureMaterial;
				RenderTexture rt;
				bool isNew = false;
				// The rt == null check also catches a texture Unity has already destroyed, so a
				// new one is made for that key.
				if (!m_RenderTextures.TryGetValue(key, out rt) || rt == null) {
					isNew = true;
					rt = new RenderTexture(Mathf.RoundToInt(Screen.width * m_CameraTextureScale), Mathf.RoundToInt(Screen.height * m_CameraTextureScale), 0);
					m_RenderTextures[key] = rt;
				}

				if (needRender | isNew) {
					Camera.targetTexture = rt;
					Camera.Render();
					// The target is cleared right after the single Render call, so the camera goes
					// back to drawing to the screen.
					Camera.targetTexture = null;
				}
				m_CameraTexture.Texture = rt;
			}
			m_CameraTexture.Activity = isShow;
		}

		public void Init() {
			if (Application.isPlaying) {
				DontDestroyOnLoad(gameObject);
			}

			m_Inst = this;

			CachedRootObj = gameObject;

			if (m_Camera == null) {
				m_Camera = GetComponent<Camera>();
			}
			float w, h;
			if (m_Canvas == null) {
				// With no canvas assigned, the first child of the root must hold the DorsaVelCanvas.
				var tran = CachedRootObj.transform.GetChild(0);
				m_Canvas = tran.GetComponent<DorsaVelCanvas>();
			}

			m_ScreenWidth = Screen.width;
			m_ScreenHeight = Screen.height;

			// The adaption returns the usable UI size in w and h and may also adjust the camera
			// texture transform.
			m_Adaption.DoAdaption(StandardWidth, StandardHeight, m_Canvas.GetComponent<RectTransform>(), m_Camera, out w, out h, m_CameraTexture.CachedTran);

			Width = w;
			Height = h;
		}

		void Awake() {
			Init();
		}
	}
}
