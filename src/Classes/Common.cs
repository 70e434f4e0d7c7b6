namespace ImageViewerPro.Classes
{
    /// <summary>
    /// Settings shared by the presenter, the conversion and the preview dialog.
    /// </summary>
    public static class Common
    {
        public const string AppName = "ImageViewerPro";
        public const string ProductName = "ImageViewerPro";
        public const string APPVERSION = "1.0";
        public const string COMPANY = "ImageViewerPro Team";

        public static string ConversionType;
        public static bool isSinglePDF;
        public static short NoOfImageCount;

        public static bool isPermissionPass;
        public static string PermissionPass;
        public static bool isUserPassword;
        public static string UserPassword;

        // Margins in centimetres.
        public static decimal TopMargin;
        public static decimal LeftMargin;
        public static decimal RightMargin;
        public static decimal BottomMargin;

        public static string PageSize = "A4";
        public static bool isLandscape;
        public static bool Preview;
        public static bool isAddNext;

        // The View page's position: isFirst makes the first Next show image 1.
        public static bool isFirst = true;
        public static int PreNext;
        public static int CurrentIndex;
    }
}
