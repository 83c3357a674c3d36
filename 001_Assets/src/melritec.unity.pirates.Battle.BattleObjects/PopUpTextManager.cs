using System.Collections;
using TMPro;
using UnityEngine;

namespace melritec.unity.pirates.Battle.BattleObjects
{
    public class PopUpTextManager : MonoBehaviour
    {
        public static PopUpTextManager Instance;

        public TextMeshPro TextPrefab;
        public float ShowTime = 1.5f;

        private void Awake()
        {
            Instance = this;
        }

        public void Show(Vector3 startPos, Vector3 endPos, Vector3 startScale, Vector3 endScale, string text, Color color)
        {
            TextMeshPro label = Instantiate(TextPrefab, startPos, Quaternion.identity);
            label.text = text;
            label.color = color;
            StartCoroutine(Fly(label, startPos, endPos, startScale, endScale));
        }

        private IEnumerator Fly(TextMeshPro label, Vector3 startPos, Vector3 endPos, Vector3 startScale, Vector3 endScale)
        {
            for (float time = 0; time < ShowTime; time += Time.deltaTime)
            {
                float part = time / ShowTime;
                label.transform.position = Vector3.Lerp(startPos, endPos, part);
                label.transform.localScale = Vector3.Lerp(startScale, endScale, part);
                label.alpha = 1 - part;
                yield return null;
            }
            Destroy(label.gameObject);
        }
    }
}
