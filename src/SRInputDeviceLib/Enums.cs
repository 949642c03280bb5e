namespace SRInputDeviceLib
{
    public enum SRRaycastMode
    {
        Ray,
        RayInner,
        Graphic
    }

    public enum SRRaycastMethodMode
    {
        Mouse,
        Auto,
        CenterScreen,
        Fixed
    }

    /// <summary>
    /// One key code for each hand and Vive controller button.
    /// </summary>
    public enum VLKeyCode
    {
        LeftTrigger,
        LeftGrip,
        LeftMenu,
        LeftTouchpad,
        RightTrigger,
        RightGrip,
        RightMenu,
        RightTouchpad
    }

    public enum ETrakerType
    {
        None
    }
}
