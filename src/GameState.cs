/// <summary>
/// Where the main menu is: on the menu itself or in the credits.
/// </summary>
public enum GameState
{
    MainMenu,
    Credit
}
