/// <summary>
/// The application's shared state for the whole run.
/// </summary>
public class AppState : GlobalSingletonBehaviour<AppState>
{
}
