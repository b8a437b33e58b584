/// <summary>
/// Alert shown when a player name is refused; everything comes from UIController.
/// </summary>
public class UIAlertName : UIController
{
}
