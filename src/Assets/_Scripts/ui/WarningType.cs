/// <summary>
/// Short names for two WarningUI formats: confirm/cancel and password input.
/// </summary>
public class WarningType
{
    public const int YESNO = WarningUI.FORMAT_CONFIRM_CANCEL;
    public const int INPUT = WarningUI.FORMAT_PASSWORD;
}
