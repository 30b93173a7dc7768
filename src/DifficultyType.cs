/// <summary>
/// Four difficulty levels in rising order, backed by the values 0 (easy) to 3 (nightmare).
/// </summary>
public enum DifficultyType
{
    easy,
    normal,
    hard,
    nightmare
}
