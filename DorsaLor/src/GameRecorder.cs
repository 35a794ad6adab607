/// <summary>
/// Declares an empty class that holds no state and defines no behavior.
/// </summary>
public class GameRecorder {
}
