/*
 * A plain ScrollRect subtype that adds no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DorsaVel
{
    public class GUIScrollRect : ScrollRect
    {
    }
}
