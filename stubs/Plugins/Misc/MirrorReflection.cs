// Stand-in for MirrorReflection (Unify community water reflection script): keeps its camera, material and switch; reflects nothing.
using UnityEngine;

public class MirrorReflection : MonoBehaviour
{
    public Camera cam;
    public Material oceanMaterial;
    public bool enableMirrorReflection;
}
