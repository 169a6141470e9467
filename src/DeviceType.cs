namespace client
{
    /// <summary>
    /// The two families of colour-screen devices, told apart by HIDUtil from the product ID.
    /// </summary>
    public enum DeviceType
    {
        COLOR_SCREEN_ONE_POINT_THREE,
        COLOR_SCREEN_TWO
    }
}
