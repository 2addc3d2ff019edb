// Stand-in for the Behavior Designer plug-in: ExternalBehaviorTree, a tree asset (.asset file) listing its tasks in order.
namespace BehaviorDesigner.Runtime
{
    public class ExternalBehaviorTree : UnityEngine.Object
    {
        /// The tree's entries in order, from the asset's `tasks=` line (comma-separated). An entry is
        /// a task class name, then space-separated `Field:Variable` (a Shared field bound to the tree
        /// variable of that name; for a Shared array, its variables as `A|B|C`) and `Field=value`
        /// (a plain field).
        public string[] tasks;
    }
}
