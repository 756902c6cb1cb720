/*
 * Spawns NumberOfNPC yellow "@" labels at size 96 when the scene starts, all at the world origin,
 * to compare text renderers: SpawnType 0 builds TextMeshPro objects, and any other value builds
 * legacy TextMesh objects drawn with TheFont.
 */
using UnityEngine;

namespace TMPro.Examples
{

    public class Benchmark03 : MonoBehaviour
    {

        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;


        void Awake()
        { }

        // Use this for initialization
        private void Start()
        {
            // A NumberOfNPC of zero or less spawns nothing; otherwise every object is stacked on
            // the same position.
            for (int i = 0; i < NumberOfNPC; i++)
            {

                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMeshPro textMeshComponent = go.AddComponent<TextMeshPro>();
                    textMeshComponent.alignment = TextAlignmentOptions.Center;
                    textMeshComponent.fontSize = 96;
                    textMeshComponent.text = "@";
                    textMeshComponent.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);

                    TextMesh textMeshComponent = go.AddComponent<TextMesh>();
                    // Legacy TextMesh draws with its renderer's material, so the font's material
                    // is assigned along with the font; this branch needs TheFont set in the
                    // inspector.
                    textMeshComponent.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMeshComponent.font = TheFont;
                    textMeshComponent.anchor = TextAnchor.MiddleCenter;
                    textMeshComponent.fontSize = 96;
                    textMeshComponent.color = new Color32(255, 255, 0, 255);
                    textMeshComponent.text = "@";
                }
            }
        }
    }
}
