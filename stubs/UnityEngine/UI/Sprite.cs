// Stand-in for Unity's UnityEngine.Sprite and Font: blank art placeholders.
namespace UnityEngine {
    public class Sprite : Object {
    }

    public class Font : Object {
    }
}
