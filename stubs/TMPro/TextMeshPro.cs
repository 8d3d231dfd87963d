// Stand-in for TextMesh Pro: a text component with a colour and a renderer whose material the scripts dilate.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object
    {
    }

    public class TextMeshPro : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;

        public void SetText(string inText)
        {
            text = inText;
        }

        /// <summary>
        /// The renderer on the same object, made with a blank material when the scene gave none.
        /// </summary>
        public Renderer renderer
        {
            get
            {
                Renderer found = GetComponent<Renderer>();
                if (found == null)
                {
                    found = gameObject.AddComponent<MeshRenderer>();
                    found.material = Host.Asset<Material>(name);
                }
                return found;
            }
        }
    }
}
