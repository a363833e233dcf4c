/// <summary>
/// A server request's state: initial, completed or error.
/// </summary>
public enum ServerRequestState
{
    Initial,
    Completed,
    Error
}
