/// <summary>
/// A data collection that can be exported to a spreadsheet: its sheet name and its type.
/// </summary>
public interface ICSVTranslatable
{
    string Name { get; }

    System.Type GetType();
}
