/*
 * Lets a caller change which garden puzzle button is selected, by index.
 */
namespace EP4Puzzle
{
    public interface IGardenPuzzleButtonSelector
    {
        void ChangeSelected(int index);
    }
}
