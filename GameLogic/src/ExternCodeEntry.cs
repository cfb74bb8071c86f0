/*
 * Empty Unity component; its Start method does nothing.
 */
using UnityEngine;

public class ExternCodeEntry : MonoBehaviour
{
 	private void Start()
    {
    }
}
