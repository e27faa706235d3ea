// Stand-in for Unity's UI (UnityEngine.UI), not Unity itself: the text and image that the scripts write.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Color color = Color.white;
    }
}
