/*
 * Base game state; Enter and Exit do nothing unless overridden.
 */
namespace LANVAZA.GameState
{
    public class GameState
    {
        public virtual void Enter()
        {
        }

        public virtual void Exit()
        {
        }
    }
}
