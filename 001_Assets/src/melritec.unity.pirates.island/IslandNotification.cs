/*
 * Unity component that holds the UILabel used for an island notification's text.
 */
using UnityEngine;

#region IslandNotification

namespace melritec.unity.pirates.island
{
    public class IslandNotification : MonoBehaviour
    {
        public UILabel Text;
    }

}

#endregion
