/// <summary>
/// A part of the game that keeps its state in Pref.
/// </summary>
public interface ISavable
{
    void Load();
    void Save();
}
