using UnityEngine;

namespace melritec.unity.pirates
{
    public class Tile : MonoBehaviour
    {
        public int X;
        public int Y;

        public void SetObstale(MapManager map, TileType type)
        {
            GetComponent<Renderer>().material = map.ObscaleMaterials[(int)type];
        }
    }
}
