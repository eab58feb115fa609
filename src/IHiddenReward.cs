/// <summary>
/// A reward hidden under a board tile; OnFound runs when the tile is used in a found word.
/// </summary>
public interface IHiddenReward
{
    void OnFound();
}
