/*
 * A puzzle UI is shown with pieces and a client that handles answer checks, completion attempts,
 * piece reordering and piece dialog; buttons select and act.
 */
namespace EP4Puzzle
{
	public interface IPuzzleClient
	{
		void OnBeginAnswerCheck();
		void OnEndAnswerCheck();
		void OnAttemptCompletion( IPuzzlePiece[] answers );
		void UpdatePiecesOrder( IPuzzlePiece[] pieces );

		void PlayDialog(IPuzzlePiece puzzlePiece);
		bool IsPlayingDialog();
	}

	public interface ISelectableButton
	{
		void SelectButton( bool select );
        void PerformUserAction();

        UnityEngine.Transform transform { get; }
    }
	
	public interface IPuzzleUI
	{
		void Show( IPuzzlePiece[] pieces, IPuzzleClient client );
		void Hide();
	}
}
