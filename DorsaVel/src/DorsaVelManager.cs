/*
 * Static entry point of the DorsaVel UI layer: it forwards font, material, module and tweener
 * loading to a swappable operator and finds or loads the one DorsaVelRoot. It builds widgets by
 * cloning template widgets held on that root and parenting the clones. It also holds helpers for
 * colours, anchor positions and UI event raycasts. Module and image caching is handed to
 * MoudlePool and ImagePool. GuiRoot, and anything built on it, loads the root on first use.
 */
using DG.Tweening;
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace DorsaVel {
	public static class DorsaVelManager {
		public static readonly string DefaultFontName = "simhei";

		/// <summary>
		/// Fonts, materials, modules and tweener text are all loaded through this operator. Set
		/// Operator before the first call to GuiRoot or GetTweener, because both cache what the
		/// operator returned.
		/// </summary>
		static IJGuiOperator m_Operator = new DorsaVelDefaultOperator();
		static DorsaVelRoot m_GuiRoot;
		/// <summary>
		/// Parsed tweener JSON by name. A name that failed to load also stays here, so it is loaded
		/// only once.
		/// </summary>
		static Dictionary<string, JsonData> m_Tweeners = new Dictionary<string, JsonData>();

		public static IJGuiOperator Operator {
			get {
				return m_Operator;
			}
			set {
				m_Operator = value;
			}
		}

		public static Font DefaultFont {
			get {
				return GetFont(DefaultFontName);
			}
		}

		public static Font GetFont(string fontName) {
			return m_Operator.GetFont(fontName);
		}

		public static DorsaVelRoot GuiRoot {
			get {
				// Looks for a DorsaVelRoot already in the scene before loading one, so only one root
				// exists.
				if (m_GuiRoot == null) {
					var rootObj = GameObject.Find("DorsaVelRoot");
					if (rootObj == null) {
						rootObj = m_Operator.LoadGuiMoudle("DorsaVelRoot");
					}

					m_GuiRoot = rootObj.GetComponent<DorsaVelRoot>();

					// Init fills in Width, Height and the canvas, so Size and every template
					// widget are ready once this getter returns.
					m_GuiRoot.Init();
				}
				return m_GuiRoot;
			}
		}

		public static Material GrayMaterial {
			get {
				return m_Operator.GrayMaterial;
			}
		}
		public static Material HoleMaterial {
			get {
				return m_Operator.HoleMaterial;
			}
		}
		public static Material HoleRectMaterial {
			get {
				return m_Operator.HoleRectMaterial;
			}
		}
		public static Material BlurMaterial {
			get {
				return m_Operator.BlurMaterial;
			}
		}

		/// <summary>
		/// Walks the whole subtree depth-first, so every descendant gets the same layer as the root
		/// transform.
		/// </summary>
		public static void SetLayer(Transform xform, int layer) {
			xform.gameObject.layer = layer;
			foreach (Transform child in xform) SetLayer(child, layer);
		}

		/// <summary>
		/// SetParent with worldPositionStays false keeps the local position, rotation and scale as
		/// they are. The subtree then takes the new parent's layer, so it is drawn by the same
		/// layer-culled camera. With a null parent the object is detached and its layer is left
		/// unchanged.
		/// </summary>
		public static void ChangeParent(Transform objTran, Transform parent) {
			if (parent != null) {
				objTran.SetParent(parent, false);
				SetLayer(objTran, parent.gameObject.layer);
			}
			else {
				objTran.SetParent(null, false);
			}
		}

		/// <summary>
		/// Center is not handled in GetAnchorPos's switch, so it maps to (0, 0).
		/// </summary>
		public enum AnchorType {
			Center,
			TopLeft, Top, TopRight,
			Left, Right,
			BottomLeft, Bottom, BottomRight,
		}

		/// <summary>
		/// The DorsaVelRect overload below only forwards its CachedTran here. Every Create method
		/// in this file also comes in this same pair of overloads.
		/// </summary>
		public static DorsaVelMoudle GetMoudle(Transform parent, string name, string sortLayerID = "Default", int canvasIndex = 0) {
			return MoudlePool.GetMoudle(parent, name, sortLayerID, canvasIndex);
		}

		public static DorsaVelMoudle GetMoudle(DorsaVelRect parent, string name, string sortLayerID = "Default", int canvasIndex = 0) {
			return MoudlePool.GetMoudle(parent.CachedTran, name, sortLayerID, canvasIndex);
		}

		/// <summary>
		/// Clones the root's template widget, renames the clone, then reparents it, which also sets
		/// its layer. The returned component comes from the clone, never from the template.
		/// </summary>
		public static DorsaVelRect CreateRect(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.RectWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var rect = widget.GetComponent<DorsaVelRect>();
			return rect;
		}

		public static DorsaVelRect CreateRect(DorsaVelRect parent, string name) {
			return CreateRect(parent.CachedTran, name);
		}

		public static DorsaVelEmpty CreateEmpty(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.EmptyWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var rect = widget.GetComponent<DorsaVelEmpty>();
			return rect;
		}

		public static DorsaVelEmpty CreateEmpty(DorsaVelRect parent, string name) {
			return CreateEmpty(parent.CachedTran, name);
		}

		public static DorsaVelRadarChart CreateRadarChart(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.RadarChartWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);
			var rect = widget.GetComponent<DorsaVelRadarChart>();
			return rect;
		}

		public static DorsaVelRadarChart CreateRadarChart(DorsaVelRect parent, string name) {
			return CreateRadarChart(parent.CachedTran, name);
		}

		public static DorsaVelActor CreateActor(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.ActorWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _actor = widget.GetComponent<DorsaVelActor>();
			return _actor;
		}

		public static DorsaVelActor CreateActor(DorsaVelRect parent, string name) {
			return CreateActor(parent.CachedTran, name);
		}


		public static DorsaVelCanvas CreateCanvas(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.CanvasWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _canvas = widget.GetComponent<DorsaVelCanvas>();
			return _canvas;
		}

		public static DorsaVelCanvas CreateCanvas(DorsaVelRect parent, string name) {
			return CreateCanvas(parent.CachedTran, name);
		}


		public static DorsaVelImage CreateImage(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.ImageWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _image = widget.GetComponent<DorsaVelImage>();
			return _image;
		}

		public static DorsaVelImage CreateImage(DorsaVelRect parent, string name) {
			return CreateImage(parent.CachedTran, name);
		}


		public static DorsaVelTexture CreateTexture(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.TextureWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _Texture = widget.GetComponent<DorsaVelTexture>();
			return _Texture;
		}

		public static DorsaVelTexture CreateTexture(DorsaVelRect parent, string name) {
			return CreateTexture(parent.CachedTran, name);
		}


		public static DorsaVelText CreateText(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.TextWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _Text = widget.GetComponent<DorsaVelText>();
			// Text is the only widget that gets a value after cloning. The clone's font is set to
			// the operator's font for DefaultFontName.
			_Text.Font = DefaultFont;
			return _Text;
		}

		public static DorsaVelText CreateText(DorsaVelRect parent, string name) {
			return CreateText(parent.CachedTran, name);
		}

		public static DorsaVelImageText CreateImageText(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.ImageTextWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _ImageText = widget.GetComponent<DorsaVelImageText>();
			return _ImageText;
		}

		public static DorsaVelImageText CreateImageText(DorsaVelRect parent, string name) {
			return CreateImageText(parent.CachedTran, name);
		}

		public static DorsaVelInput CreateInput(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.InputWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _Input = widget.GetComponent<DorsaVelInput>();
			return _Input;
		}

		public static DorsaVelInput CreateInput(DorsaVelRect parent, string name) {
			return CreateInput(parent.CachedTran, name);
		}

		public static DorsaVelScrollbar CreateScrollbar(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.ScrollbarWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _Scrollbar = widget.GetComponent<DorsaVelScrollbar>();
			return _Scrollbar;
		}

		public static DorsaVelScrollbar CreateScrollbar(DorsaVelRect parent, string name) {
			return CreateScrollbar(parent.CachedTran, name);
		}

		public static DorsaVelSlider CreateSlider(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.SliderWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _Slider = widget.GetComponent<DorsaVelSlider>();
			return _Slider;
		}

		public static DorsaVelSlider CreateSlider(DorsaVelRect parent, string name) {
			return CreateSlider(parent.CachedTran, name);
		}

		public static DorsaVelScrollView CreateScrollView(Transform parent, string name) {
			GameObject widget = GameObject.Instantiate(GuiRoot.ScrollViewWidget.CachedObj);
			widget.name = name;
			ChangeParent(widget.transform, parent);

			var _ScrollView = widget.GetComponent<DorsaVelScrollView>();
			return _ScrollView;
		}

		public static DorsaVelScrollView CreateScrollView(DorsaVelRect parent, string name) {
			return CreateScrollView(parent.CachedTran, name);
		}

		public static string LoadImage(GUIImage image, string spName) {
			return ImagePool.LoadImage(image, spName);
		}

		/// <summary>
		/// A null image is ignored, so the pool is only told about images that exist.
		/// </summary>
		public static void OnDestroyImage(GUIImage image) {
			if (image != null)
				ImagePool.OnDestroyImage(image);
		}

		public static float GetImageWidth(string name) {
			return ImagePool.GetImageWidth(name);
		}

		public static float GetImageHeight(string name) {
			return ImagePool.GetImageHeight(name);
		}

		public static JsonData GetTweener(string tweenerName) {
			JsonData data;
			// A cache miss asks the operator for the tweener text. Null or empty text logs an
			// error and caches an empty JsonData, so later calls for that name return the empty
			// data and log nothing.
			if (!m_Tweeners.TryGetValue(tweenerName, out data)) {
				var _txt = m_Operator.LoadTweener(tweenerName);
				if (string.IsNullOrEmpty(_txt)) {
					Debug.LogError("cont find tweener:" + tweenerName);
					data = new JsonData();
				}
				else {
					data = JsonMapper.ToObject(_txt);
				}
				m_Tweeners[tweenerName] = data;
			}
			return data;
		}

		public static void UICloseClean() {
		}

		/// <summary>
		/// Example: Color(1, 0.5, 0) becomes 0xFF8000 in ColorToInt, then "FF8000" here. Alpha is
		/// dropped.
		/// </summary>
		public static string EncodeColor(Color c) {
			return DecimalToHex(ColorToInt(c));
		}

		public static int ColorToInt(Color c) {
			int retVal = 0;

			// Each channel is scaled to 0..255 and packed as 0xRRGGBB; red goes in bits 16-23,
			// green in 8-15 and blue in 0-7.
			retVal |= Mathf.RoundToInt(c.r * 255f) << 16;
			retVal |= Mathf.RoundToInt(c.g * 255f) << 8;
			retVal |= Mathf.RoundToInt(c.b * 255f);
			return retVal;
		}

		public static string DecimalToHex(int num) {
			// Masking to the low 24 bits keeps the result to six hex digits. "X6" pads with
			// leading zeros, so 0x0000FF gives "0000FF".
			num &= 0xffffff;
			return num.ToString("X6");
		}

		/// <summary>
		/// Needs at least six hex digits once "0x" is removed, or Substring throws. A pair that
		/// fails to parse leaves that channel at 0. Example: "FF8000" gives r 1, g 128/255, b 0,
		/// and alpha stays 1 from Color.white. "FF800080" also sets alpha to 128/255.
		/// </summary>
		public static Color HexToColor(string hex) {
			hex = hex.Replace("0x", "");//in case the string is formatted 0xFFFFFF

			Color retVal = Color.white;
			byte br = 0;
			byte bg = 0;
			byte bb = 0;
			System.Byte.TryParse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out br);
			System.Byte.TryParse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out bg);
			System.Byte.TryParse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out bb);
			retVal.r = br / 255f;
			retVal.g = bg / 255f;
			retVal.b = bb / 255f;

			// Only the first eight characters are used. An optional fourth pair sets alpha.
			if (hex.Length > 6) {
				byte ba = 0;
				System.Byte.TryParse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber, null, out ba);
				retVal.a = ba / 255f;
			}

			return retVal;
		}

		/// <summary>
		/// Returns an offset from the root's centre to the chosen edge or corner. Example: with a
		/// root size of 750x1334, half is (375, 667), so TopLeft gives (-375, 667) and Bottom gives
		/// (0, -667).
		/// </summary>
		public static Vector2 GetAnchorPos(AnchorType _AnchorType) {
			Vector2 vec = Vector2.zero;
			Vector2 uiSise = GuiRoot.Size / 2;

			switch (_AnchorType) {
				case AnchorType.TopLeft:
					vec.x = -uiSise.x;
					vec.y = uiSise.y;
					break;
				case AnchorType.Top:
					vec.y = uiSise.y;
					break;
				case AnchorType.TopRight:
					vec.x = uiSise.x;
					vec.y = uiSise.y;
					break;
				case AnchorType.Left:
					vec.x = -uiSise.x;
					break;
				case AnchorType.Right:
					vec.x = uiSise.x;
					break;
				case AnchorType.BottomLeft:
					vec.x = -uiSise.x;
					vec.y = -uiSise.y;
					break;
				case AnchorType.Bottom:
					vec.y = -uiSise.y;
					break;
				case AnchorType.BottomRight:
					vec.x = uiSise.x;
					vec.y = -uiSise.y;
					break;
			}

			return vec;
		}


		/// <summary>
		/// Raycasts through the current EventSystem at a screen position. It returns the hit
		/// objects in the order the EventSystem sorted them, or null (not an empty array) when
		/// nothing is hit.
		/// </summary>
		public static GameObject[] RaycastAll(Vector2 position) {
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = position;

			List<RaycastResult> results = new List<RaycastResult>();
			EventSystem.current.RaycastAll(eventData, results);
			if (results.Count > 0) {
				var retVal = new GameObject[results.Count];
				for (int i = 0; i < results.Count; i++) {
					retVal[i] = results[i].gameObject;
				}
				return retVal;
			}
			return null;
		}

		/// <summary>
		/// Simulates a tap on one object by sending pointer down, up and click to it in that order,
		/// with no raycast.
		/// </summary>
		public static void CallEvent(GameObject obj, Vector2 position) {
			PointerEventData eventData = new PointerEventData(EventSystem.current);
			eventData.position = position;

			ExecuteEvents.Execute(obj, eventData, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(obj, eventData, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(obj, eventData, ExecuteEvents.pointerClickHandler);
		}

		/// <summary>
		/// Disables the current EventSystem, which stops all pointer and keyboard UI input until
		/// EnableAllAction is called.
		/// </summary>
		public static void DisableAllAction() {
			EventSystem.current.enabled = false;
		}

		public static void EnableAllAction() {
			EventSystem.current.enabled = true;
		}

		/// <summary>
		/// Starts at the parent, so a T on obj itself is skipped. Returns the nearest ancestor's T,
		/// or null once the top of the hierarchy is reached.
		/// </summary>
		public static T GetComponentInParent<T>(Transform obj) where T : Component {
			var parent = obj.parent;
			T r = null;
			while (parent != null) {
				r = parent.GetComponent<T>();
				if (r != null) return r;
				parent = parent.parent;
			}
			return r;
		}


		public static void DestroyAllChildActor(DorsaVelRect rect) {
			// Passing true also finds actors on inactive objects, and the search includes rect's
			// own GameObject.
			var actors = rect.GetComponentsInChildren<DorsaVelActor>(true);
			if (actors != null) {
				for (int i = 0; i < actors.Length; i++) {
					if (actors[i] != null) {
						actors[i].Destroy();
					}
				}
			}
		}

		/// <summary>
		/// Passes a null image so ImagePool loads each sprite ahead of time without binding it to a
		/// widget.
		/// </summary>
		public static void PrevLoadImage(string[] images) {
			if (images != null) {
				foreach (var img in images)
					ImagePool.LoadImage(null, img);
			}
		}
	}
}
