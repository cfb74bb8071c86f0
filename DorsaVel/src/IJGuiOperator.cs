using System;
using LitJson;
using UnityEngine;

namespace DorsaVel
{
    /// <summary>
    /// Where the UI library gets its fonts, materials, modules, icon config, tweeners and assets;
    /// DorsaVelDefaultOperator loads them from Resources.
    /// </summary>
    public interface IJGuiOperator
    {
        Font GetFont(string fontName);

        GameObject LoadGuiMoudle(string name);

        JsonData LoadIconConfig();

        string LoadTweener(string tweenName);

        void LoadAssetAsyn(string assetName, string assetPath, Type type, Action<string, object> call);

        void LoadAsset(string assetName, string assetPath, Type type, Action<string, object> call);

        Material GrayMaterial { get; }

        Material BlurMaterial { get; }

        Material HoleMaterial { get; }

        Material HoleRectMaterial { get; }
    }
}
