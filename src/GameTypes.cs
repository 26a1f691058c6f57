/// <summary>
/// Action codes for VNConfirmationScript.Init; they match its private Actions enum (0 Save, 1 Quit).
/// </summary>
public static class SaveCachedPopup
{
	public const int SAVE_OVERWRITE = 0;
	public const int SAVE_TO_MENU = 1;
}

public enum ConfirmationAction
{
	Restart = 1
}

/// <summary>
/// Values are the codes GameUtility.getCharOperatorValue gives: '=' 0, '&gt;' 1, '&lt;' 2.
/// </summary>
public enum VNConditionalOperator
{
	EQUAL = 0,
	GREATER_THAN = 1,
	LESS_THAN = 2
}

/// <summary>
/// Values are the codes GameUtility.getCharValue gives: '-' 0, '=' 1, '+' 2.
/// </summary>
public enum VNOperator
{
	MINUS = 0,
	EQUAL = 1,
	PLUS = 2
}

public enum GameErrorType
{
}

public enum Consumable
{
}

public struct RGB
{
	public int R;
	public int G;
	public int B;
}

public enum ADRemoteNotificationType
{
	None = 0
}

public enum ADUIInterfaceOrientation
{
	Portrait = 1
}
