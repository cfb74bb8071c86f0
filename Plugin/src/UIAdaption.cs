using System;
using UnityEngine;

namespace Plugin
{
    /// <summary>
    /// Fits the standard design to the screen. Serialized on DorsaVelRoot, so it is always there.
    /// </summary>
    [Serializable]
    public class UIAdaption
    {
        /// <summary>
        /// Keeps the whole standard design on screen: the side that the screen's aspect leaves
        /// spare grows. 750x1334 on 1080x2340 gives 750x1625; on 1440x1920 it gives 1000.5x1334.
        /// The canvas and the camera texture are sized to the result.
        /// </summary>
        public void DoAdaption(int standardWidth, int standardHeight, RectTransform canvas, Camera camera, out float width, out float height, RectTransform cameraTexture)
        {
            float screenAspect = (float)Screen.width / Screen.height;
            if (screenAspect > (float)standardWidth / standardHeight)
            {
                height = standardHeight;
                width = standardHeight * screenAspect;
            }
            else
            {
                width = standardWidth;
                height = standardWidth / screenAspect;
            }
            canvas.sizeDelta = new Vector2(width, height);
            cameraTexture.sizeDelta = canvas.sizeDelta;
        }
    }
}
