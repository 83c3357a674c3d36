using UnityEngine;

namespace melritec.unity.pirates.island
{
    public class SwitchGameObject : MonoBehaviour
    {
        public GameObject[] Objects;

        public void Switch(int index)
        {
            for (int i = 0; i < Objects.Length; i++)
            {
                Objects[i].SetActive(i == index);
            }
        }
    }
}
