/*
 * Task kinds and a two-state TaskStatus whose default value is Incomplete.
 */
using System;

namespace DorsaLor.Quests.Tasks
{
    public enum TaskType
    {
        None,
        Construct,
        Upgrade,
        Get,
        Learn,
        Action
    }

    public enum TaskStatus
    {
        Incomplete,
        Complete
    }
}
