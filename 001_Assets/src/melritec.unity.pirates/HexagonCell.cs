using UnityEngine;

namespace melritec.unity.pirates
{
    // Flat-topped hexagon; columns (I) step by Part, odd columns sit half a cell lower; y grows downwards.
    [System.Serializable]
    public class HexagonCell
    {
        public static float H { get; private set; }
        public static float Part { get; private set; }
        public static float Height { get; private set; }

        public int I;
        public int J;
        public Vector2 Center;

        public static void Init(HexagonOrientation orientation, float side)
        {
            H = side / 2;
            Part = side + H;
            Height = side * Mathf.Sqrt(3f);
        }

        public HexagonCell(int i, int j)
        {
            I = i;
            J = j;
            Center = new Vector2(2 * H + i * Part, Height / 2 + j * Height + (i % 2) * Height / 2);
        }
    }
}
