using System;
using System.Collections.Generic;
using DorsaVel;
using LitJson;

/// <summary>
/// The default operator, recording each asset it loads, serving its own icon config when given
/// one, and holding async loads in Pending when that is set.
/// </summary>
class CountingOperator : DorsaVelDefaultOperator, IJGuiOperator
{
    public readonly List<string> Loads = new List<string>();
    public string IconConfig;
    public List<Action> Pending;

    public new JsonData LoadIconConfig()
    {
        return IconConfig == null ? base.LoadIconConfig() : JsonMapper.ToObject(IconConfig);
    }

    public new void LoadAsset(string assetName, string assetPath, Type type, Action<string, object> call)
    {
        Loads.Add(assetName);
        base.LoadAsset(assetName, assetPath, type, call);
    }

    public new void LoadAssetAsyn(string assetName, string assetPath, Type type, Action<string, object> call)
    {
        if (Pending == null) base.LoadAssetAsyn(assetName, assetPath, type, call);
        else Pending.Add(() => base.LoadAssetAsyn(assetName, assetPath, type, call));
    }
}
