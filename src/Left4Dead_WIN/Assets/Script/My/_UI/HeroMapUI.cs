/// <summary>
/// Declares a panel type with no members of its own; everything it does comes from MyPanel.
/// </summary>
public class HeroMapUI : MyPanel
{

}
