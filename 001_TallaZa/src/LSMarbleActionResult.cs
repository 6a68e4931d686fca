/*
 * Carries the outcome of one marble request: the success flag, message, optional HSP result, error
 * category and whether the game may continue. It is built from plain values when the outcome is
 * decided without a server reply, or from an HSPResult, whose code sets ErrorType and IsSucceeded
 * through LSMarbleAction.GetErrorTypeOf.
 */
using System;

public class LSMarbleActionResult {
    public LSMarbleAction Action { get; protected set; }
    public bool IsSucceeded { get; protected set; }
    public string Message { get; protected set; }
    public HSPResult HSPResult { get; protected set; }
    public LSMarbleActionErrorType ErrorType { get; protected set; }
    public bool MarbleUpdateSucceeded { get; protected set; }
    public bool CanContinueGame { get; protected set; }

    /// <summary>
    /// Sets the shared defaults, Unknown error type and CanContinueGame true; the HSP constructor
    /// keeps them and subclasses may change them.
    /// </summary>
    private LSMarbleActionResult(LSMarbleAction action) {
        Action = action;
        ErrorType = LSMarbleActionErrorType.Unknown;
        CanContinueGame = true;
    }
    
    public LSMarbleActionResult(LSMarbleAction action, 
                                bool isSucceeded, 
                                string message, 
                                bool marbleUpdateSucceeded, 
                                LSMarbleActionErrorType errorType = LSMarbleActionErrorType.Unknown,
                                bool canContinueGame = true) : this(action) {
        IsSucceeded = isSucceeded;
        Message = message;
        MarbleUpdateSucceeded = marbleUpdateSucceeded;
        ErrorType = errorType;
        CanContinueGame = canContinueGame;
    }

    /// <summary>
    /// IsSucceeded is true for every code that GetErrorTypeOf maps to Success, not only code 0;
    /// HSPResult stays null on the other constructor.
    /// </summary>
    public LSMarbleActionResult(LSMarbleAction action, HSPResult hspResult, bool marbleUpdateSucceeded) : this(action) {
        ErrorType = LSMarbleAction.GetErrorTypeOf(hspResult);
        IsSucceeded = ErrorType == LSMarbleActionErrorType.Success;
        Message = hspResult.ToString();
        HSPResult = hspResult;
        MarbleUpdateSucceeded = marbleUpdateSucceeded;
    }
    
    /// <summary>
    /// An interrupted result does not block play: CanContinueGame stays true and ErrorType is set
    /// to Interrupted after construction.
    /// </summary>
    public static LSMarbleActionResult CreateInterruptedResult(LSMarbleAction action) {
        LSMarbleActionResult result = new LSMarbleActionResult(
            action, false, "interrupted", false,
            LSMarbleActionErrorType.Unknown, true);
        result.ErrorType = LSMarbleActionErrorType.Interrupted;
        return result;
    }
    
    public override string ToString () {
        return string.Format ("[LSMarbleActionResult: Action={0}, IsSucceeded={1}, Message={2}, HSPResult={3}, ErrorType={4}, MarbleUpdateSucceeded={5}, CanContinueGame={6}]", Action, IsSucceeded, Message, HSPResult, ErrorType, MarbleUpdateSucceeded, CanContinueGame);
    }
}
