/// <summary>
/// Dialog screen; everything comes from UIController.
/// </summary>
public class UIDialog : UIController
{
}
