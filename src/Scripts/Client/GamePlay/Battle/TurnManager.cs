namespace Scripts.Client.GamePlay.Battle
{
    public interface IBattleUnitTurn
    {
        void ForceDestroyTurn();
    }

    public class TurnManager
    {
        /// <summary>The turn being played, or null between turns.</summary>
        public IBattleUnitTurn CurrentTurn { get; set; }
    }
}
