// Stand-in for Unity's UnityEngine.TextAsset; the host loads data/ files into it.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        /// <summary>
        /// Settable here; Unity's text is read-only.
        /// </summary>
        public string text { get; set; }
    }
}
