/*
 * Start accepts a transform and JSON data and does no work with them.
 */
using DG.Tweening;
using LitJson;

using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public static class TweenerOperator
    {
        public static void Start(Transform transform, JsonData json)
        {

        }
    }
}
