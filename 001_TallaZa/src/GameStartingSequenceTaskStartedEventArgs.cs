/*
 * Carries which startup task has just started, as event data.
 */
using System;

public class GameStartingSequenceTaskStartedEventArgs : EventArgs
{
    public GameStartingSequence.TaskToken TaskToken { get; set; }
}
