/*
 * Supplies the GUI's default resource backend, resolving fonts, GUI prefabs, the icon config,
 * tween text, generic assets and materials through Resources.Load from fixed folders. Fonts are
 * cached in a static map shared by all instances. Every material property returns a freshly
 * instantiated copy that the caller owns.
 */
using UnityEngine;
using System;
using LitJson;
using System.Collections.Generic;

namespace DorsaVel
{
    public class DorsaVelDefaultOperator : IJGuiOperator
    {
        static Dictionary<string, Font> m_Fonts = new Dictionary<string, Font>();
        public Font GetFont(string fontName)
        {
            Font font = null;
            if (! m_Fonts.TryGetValue(fontName,out font))
            {
                font = Resources.Load<Font>(fontName);
                // A missing font is cached as null too, so later calls return null without trying
                // to load it again.
                m_Fonts.Add(fontName, font);
            }
            return font;

        }

        public Font Font
        {
            get
            {
                // Default font loaded from Resources under DorsaVelManager.DefaultFontName.
                return GetFont(DorsaVelManager.DefaultFontName);
            }
        }

        public GameObject LoadGuiMoudle(string name)
        {
            GameObject go = Resources.Load<GameObject>("Dev/Gui/" + name);
            if (go == null)
            {
                return null;
            }
            // The loaded prefab is cloned, and the clone is renamed to the requested name,
            // dropping Unity's "(Clone)" suffix.
            go = GameObject.Instantiate(go);
            go.name = name;
            return go;
        }

        public JsonData LoadIconConfig()
        {
            TextAsset obj = Resources.Load<TextAsset>("Dev/Config/Icon");
            if (obj == null)
            {
                return null;
            }
            // Parsed with LitJson into a JsonData tree; the method returns null when the asset is
            // absent.
            return JsonMapper.ToObject(obj.text);
        }

        public string LoadTweener(string tweenName)
        {
            string filePath = "Dev/Tweener/" + tweenName;
            TextAsset obj = Resources.Load<TextAsset>(filePath);
            if (obj == null)
            {
                Debug.LogError("cont find file::" + filePath);
                return null;
            }
            return obj.text;
        }

        /// <summary>
        /// Loads synchronously and invokes call before returning, just as LoadAsset does;
        /// Resources.Load yields null for a missing path, and that null is passed on to call.
        /// </summary>
        public void LoadAssetAsyn(string assetName, string assetPath, Type type, Action<string,object> call)
        {
            call(assetName, Resources.Load(assetPath, type));
        }
        public void LoadAsset(string assetName, string assetPath, Type type, Action<string, object> call)
        {
            call(assetName, Resources.Load(assetPath, type));
        }

        /// <summary>
        /// Each read instantiates a new material, so repeated reads create separate copies.
        /// </summary>
        public Material GrayMaterial
        {
            get
            {
                return GameObject.Instantiate(Resources.Load<Material>("Shaders/GrayUI"));
            }
        }
        public Material BlurMaterial
        {
            get
            {
                return GameObject.Instantiate(Resources.Load<Material>("Shaders/GuassianBlur"));
            }
        }

        public Material HoleMaterial
        {
            get
            {
                return GameObject.Instantiate(Resources.Load<Material>("Shaders/GuideHole"));
            }
        }
        public Material HoleRectMaterial
        {
            get
            {
                return GameObject.Instantiate(Resources.Load<Material>("Shaders/GuideRectHole"));
            }
        }

        public Material DefaultTextureMaterial
        {
            get
            {
                return GameObject.Instantiate(Resources.Load<Material>("Shaders/DefaultTexture"));
            }
        }
    }
}
