using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class UISpriteScale : MonoBehaviour
    {
    }
}
