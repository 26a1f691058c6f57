/// <summary>
/// The callback type used across the game and the framework: any number of arguments, no result.
/// </summary>
public delegate void BELRENEXAction(params object[] param);
