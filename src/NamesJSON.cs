using System;

/// <summary>
/// The name lists of Resources/names.json.
/// </summary>
[Serializable]
public class NamesJSON
{
    public string[] boys;
    public string[] girls;
    public string[] last;
}
