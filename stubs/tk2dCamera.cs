// Stand-in for the 2D Toolkit camera (tk2dCamera). Not the toolkit; a plain stand-in that holds the
// zoom factor the scripts set.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public float ZoomFactor = 1;
}
