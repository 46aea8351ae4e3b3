// Stand-in for Unity's UnityEngine.TextAsset: the text of a data file that Resources.Load read.
namespace UnityEngine {
    /// <summary>
    /// There is no bytes property, unlike Unity's TextAsset.
    /// </summary>
    public class TextAsset : Object {
        readonly string content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = text; }
        public string text { get { return content; } }
        public override string ToString() { return content; }
    }
}
