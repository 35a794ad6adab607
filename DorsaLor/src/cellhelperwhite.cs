/// <summary>
/// Empty marker component with no fields or behaviour of its own.
/// </summary>
public class CellHelperWhite : UnityEngine.MonoBehaviour {
}
