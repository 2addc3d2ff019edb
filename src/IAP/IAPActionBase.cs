/*
 * Base for purchase actions. A subclass prepares itself in init, and Execute hands control to its
 * RunExecute. The subclass reports the outcome through SwitchState.
 */
namespace IAP
{
    public enum IAPState
    {
        Completed,
        Failed
    }

    /// <summary>
    /// An in-app purchase action: init, then Execute; it ends in Completed or Failed.
    /// </summary>
    public abstract class IAPActionBase
    {
        protected string ErrorMessageID { get; set; }

        public abstract bool init(params object[] iParams);

        public void Execute()
        {
            RunExecute();
        }

        protected abstract void OnFailed(params object[] iParams);

        protected virtual void OnCompleted(params object[] iParams)
        {
        }

        protected abstract void RunExecute();

        protected abstract void Release();

        /// <summary>
        /// Either outcome calls its handler with no arguments, then Release. A subclass's cleanup
        /// in Release therefore runs once per SwitchState call, whether the action completed or
        /// failed.
        /// </summary>
        protected void SwitchState(IAPState state)
        {
            if (state == IAPState.Completed)
            {
                OnCompleted();
            }
            else
            {
                OnFailed();
            }
            Release();
        }
    }
}
