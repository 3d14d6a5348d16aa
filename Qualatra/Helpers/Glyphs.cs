// Glyph names and font aliases. The icon fonts are not in the repository, so each glyph holds its own name.
namespace Qualatra
{
    /// <summary>
    /// Groups icon and font names as string constants in small static classes, each value made by
    /// nameof, plus an enum of further icon names. Fonts.FontAwesome is a constant, while
    /// FontAwesome is also a class of glyph names, so an unqualified FontAwesome in this namespace
    /// means the class. MaterialDesignIcons exposes one shared Launcher instance. Its GetIcon
    /// returns the enum member's name through ToString, so TruckDelivery yields "TruckDelivery",
    /// and a value cast from an undefined number yields its digits instead.
    /// </summary>
    public static class Fonts
    {
        public const string FontAwesome = nameof(FontAwesome);
    }

    public static class Icon
    {
        public const string NEWSPAPER_O = nameof(NEWSPAPER_O);
        public const string IMAGE = nameof(IMAGE);
        public const string TH_LIST = nameof(TH_LIST);
        public const string COLUMNS = nameof(COLUMNS);
        public const string SORT = nameof(SORT);
        public const string PLUS = nameof(PLUS);
        public const string ARROW_DOWN = nameof(ARROW_DOWN);
        public const string ARROW_UP = nameof(ARROW_UP);
    }

    public static class FontAwesome
    {
        public const string Truck = nameof(Truck);
        public const string Boxes = nameof(Boxes);
        public const string ReceiptAlt = nameof(ReceiptAlt);
        public const string PlusSquare = nameof(PlusSquare);
        public const string Cubes = nameof(Cubes);
        public const string ScanTag = nameof(ScanTag);
        public const string Clipboard = nameof(Clipboard);
        public const string Address = nameof(Address);
        public const string Map = nameof(Map);
        public const string MapMarked = nameof(MapMarked);
        public const string ClipboardList = nameof(ClipboardList);
        public const string ChartLineUp = nameof(ChartLineUp);
    }

    public static class AuxFonts
    {
        public const string FaCheck = nameof(FaCheck);
        public const string FaClose = nameof(FaClose);
    }

    public enum MaterialDesignName
    {
        BookArrowLeft,
        BookArrowRight,
        TruckDelivery
    }

    public sealed class MaterialDesignIcons
    {
        public static MaterialDesignIcons Launcher { get; } = new MaterialDesignIcons();

        public string GetIcon(MaterialDesignName name) => name.ToString();
    }
}
