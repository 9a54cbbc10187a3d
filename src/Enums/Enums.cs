namespace MarketingMobileApp.Enums
{
    public enum NavigationBarRightButtonType
    {
        HomeButton,
        ShareButton
    }

    public enum GridViewControlStretchType
    {
        NoStretch,
        NoStretchCenterContent,
        StretchColumnSpacing,
        StretchColumns
    }
}

namespace MarketingMobileApp.Controls
{
    /// <summary>
    /// The value is the text's flex order beside the image, whose order is 1.
    /// </summary>
    public enum TextPosition
    {
        Start = 0,
        End = 2
    }
}
