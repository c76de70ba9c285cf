/*
 * Builds a Unity rich-text string around a fixed piece of text. The fluent Set methods turn on
 * bold, italic, size or colour and store the values, and ToString wraps the text in the matching
 * tags. SpecificSize and SpecificColor can also be set directly, which drops or restores a tag
 * without changing the stored value.
 */
using UnityEngine;

namespace SellaRo.Assets.Scripts.Client.Common
{
    public class RichTextMarkup
    {
        private readonly string _content;

        public RichTextMarkup(string content)
        {
            _content = content;

            Bold = false;
            Italic = false;
            SpecificSize = false;
            SpecificColor = false;
        }

        public bool Bold { get; private set; }
        public bool Italic { get; private set; }
        public bool SpecificSize { get; set; }
        public int Size { get; private set; }
        public bool SpecificColor { get; set; }
        public Color Color { get; private set; }

        public RichTextMarkup SetBold()
        {
            Bold = true;
            return this;
        }

        public RichTextMarkup SetItalic()
        {
            Italic = true;
            return this;
        }

        public RichTextMarkup SetSize(int size)
        {
            SpecificSize = true;
            Size = size;

            return this;
        }

        public RichTextMarkup SetColor(Color color)
        {
            SpecificColor = true;
            Color = color;

            return this;
        }

        /// <summary>
        /// Tags wrap in the order checked, so colour ends up outermost. For example, "Hi" with bold
        /// and size 20 gives &lt;size=20&gt;&lt;b&gt;Hi&lt;/b&gt;&lt;/size&gt;. If SpecificSize is
        /// set true without SetSize, Size keeps its default and the tag reads size=0.
        /// </summary>
        public override string ToString()
        {
            var content = _content;
            if (Bold)
                content = string.Format("<b>{0}</b>", content);
            if (Italic)
                content = string.Format("<i>{0}</i>", content);
            if (SpecificSize)
                content = string.Format("<size={0}>{1}</size>", Size, content);
            if (SpecificColor)
                // <color=#ff0000ff>red</color>
                content = string.Format("<color=#{0}>{1}</color>", ColorToHex(Color), content);

            return content;
        }

        /// <summary>
        /// Writes each channel as two uppercase hex digits in RRGGBBAA order. A Color passed in is
        /// first converted to 0–255 bytes, so opaque red gives FF0000FF.
        /// </summary>
        public static string ColorToHex(Color32 color)
        {
            return color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2")+
                color.a.ToString("X2");
        }
    }
}
