namespace DS4Control
{
    public enum ColorBarMode { Battery, Heartbeat }

    public enum DeadzoneType { Axial, Radial }

    /// <summary>
    /// The stick axis a motion axis drives, or None.
    /// </summary>
    public enum AxisMapping { None, LeftStickX, LeftStickY, RightStickX, RightStickY }

    /// <summary>
    /// The controls of a DualShock 4. Each stick axis has one member per direction.
    /// </summary>
    public enum DS4Controls
    {
        Cross, Circle, Square, Triangle,
        L1, R1, L2, R2, L3, R3,
        DpadUp, DpadRight, DpadDown, DpadLeft,
        Share, Options, PS, TouchButton,
        LXNeg, LXPos, LYNeg, LYPos, RXNeg, RXPos, RYNeg, RYPos
    }

    /// <summary>
    /// The buttons, triggers and stick axes of an Xbox 360 controller.
    /// </summary>
    public enum X360Controls
    {
        A, B, X, Y,
        LB, RB, LT, RT, LS, RS,
        DpadUp, DpadRight, DpadDown, DpadLeft,
        Back, Start, Guide,
        LXNeg, LXPos, LYNeg, LYPos, RXNeg, RXPos, RYNeg, RYPos
    }

    /// <summary>
    /// How a mapped key is sent. One value per key: the profile stores its name as an attribute.
    /// </summary>
    public enum DS4KeyType { ScanCode, Repeat, Unbound }
}
