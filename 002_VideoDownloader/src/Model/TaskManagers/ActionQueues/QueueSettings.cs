using DownloaderCommon;
using VideoDownloader.Model.Enums;

namespace VideoDownloader.Model.TaskManagers.ActionQueues
{
    /// <summary>
    /// Which items a queue runs (those at its action) and which of their states wait for a place
    /// or hold one; an item moves only at one of the movable actions.
    /// </summary>
    public class QueueSettings
    {
        public static readonly TaskAction[] MoveRemoveActions = { TaskAction.Download };

        public QueueSettings(TaskAction action, State[] waitingStates, State[] workingStates, TaskAction[] moveRemoveActions)
        {
            Action = action;
            WaitingStates = waitingStates;
            WorkingStates = workingStates;
            MovableActions = moveRemoveActions;
        }

        public TaskAction Action { get; }
        public State[] WaitingStates { get; }
        public State[] WorkingStates { get; }
        public TaskAction[] MovableActions { get; }
    }
}
