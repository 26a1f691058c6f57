using ObriTro;

/// <summary>
/// Added with the default services in Service.Init; localized lookups themselves go through SqlText.
/// </summary>
public class LocalizationService : CSingleton
{
}
