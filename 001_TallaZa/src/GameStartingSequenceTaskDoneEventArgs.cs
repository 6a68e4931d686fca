/*
 * Carries which startup task finished and whether it succeeded, as event data.
 */
using System;

public class GameStartingSequenceTaskDoneEventArgs : EventArgs
{
    public GameStartingSequence.TaskToken TaskToken { get; set; }
    public bool IsSucceeded { get; set; }
}
