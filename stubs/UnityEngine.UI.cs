// Stand-in for Unity's UnityEngine.UI: images and texts that keep what they were given.
namespace UnityEngine.UI
{
    public sealed class Image : Behaviour
    {
        public Color color = Color.white;
        public Sprite sprite;

        public override string Describe() => "Image color=" + color + " sprite=" + sprite?.name;
    }

    public sealed class Text : Behaviour
    {
        public string text = "";
        public Font font;

        public override string Describe() => "Text \"" + text.Replace("\n", " ") + "\" font=" + font?.name;
    }
}
