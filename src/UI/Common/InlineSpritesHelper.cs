namespace SellaRo.Assets.Scripts.Client.UI.Common
{
    /// <summary>TextMesh Pro rich-text tags for the currency icons shown inside texts.</summary>
    public static class InlineSpritesHelper
    {
        public enum SpriteTag
        {
            Diamond,
            Gold,
            Mythril
        }

        public static string GetSpriteTag(SpriteTag tag)
        {
            return $"<sprite name=\"{tag}\">";
        }

        /// <summary>Scales the sprite to size percent of the text and moves it by offsetY em.</summary>
        public static string SetSizeAndVerticalOffset(string spriteTag, int size, float offsetY)
        {
            return $"<size={size}%><voffset={offsetY.ToString(System.Globalization.CultureInfo.InvariantCulture)}em>{spriteTag}</voffset></size>";
        }
    }
}
