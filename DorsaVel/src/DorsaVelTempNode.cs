/*
 * A component with no fields and no logic of its own.
 */
using UnityEngine;

namespace DorsaVel
{
    public class DorsaVelTempNode : MonoBehaviour
    {
        public DorsaVelTempNode() {
        }
    }
}
