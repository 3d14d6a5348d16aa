/*
 * Gathers the tile colour keys as string constants, so code refers to a colour key through a
 * member rather than by retyping its text.
 */
namespace Qualatra
{
    /// <summary>
    /// Keys of the tile colours in the application resources (App.xaml).
    /// </summary>
    public static class FNames
    {
        /// <summary>
        /// nameof makes each value its own identifier, here "BlueColor", so renaming a constant
        /// also renames the key that the resources must carry.
        /// </summary>
        public const string BlueColor = nameof(BlueColor);
        public const string BrownColor1 = nameof(BrownColor1);
        public const string DarkOrange2Color = nameof(DarkOrange2Color);
        public const string DarkOrangeColor = nameof(DarkOrangeColor);
        public const string GreenPale1Color = nameof(GreenPale1Color);
        public const string DarkGreen2Color = nameof(DarkGreen2Color);
        public const string RedColor = nameof(RedColor);
        public const string PurpleColor = nameof(PurpleColor);
        public const string PurpleGrayColor = nameof(PurpleGrayColor);
        public const string DarkOliveColor = nameof(DarkOliveColor);
        public const string DarkOceanColor = nameof(DarkOceanColor);
        public const string DarkSlateBlueColor = nameof(DarkSlateBlueColor);
    }
}
