/// <summary>
/// A single method that takes a key and a text and returns a string.
/// </summary>
public interface ILocalizedDataSource
{
	string ProvideDataForLocalizedText(string key, string text);
}
