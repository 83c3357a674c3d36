using UnityEngine;

namespace melritec.unity.pirates.ui.island
{
    public class ScaleObject : MonoBehaviour
    {
    }
}
