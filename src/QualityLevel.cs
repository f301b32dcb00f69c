/// <summary>
/// Graphics quality; the value is saved in PlayerPrefs and matches the quality index 0 to 2.
/// </summary>
public enum QualityLevel
{
    Low = 0,
    Medium = 1,
    High = 2
}
