/// <summary>
/// Newsletter status texts; each is a "Text<Name>" child of the subscribe button.
/// </summary>
public enum SubscribeState
{
    NoInternet,
    BadEmail,
    Sending,
    Done,
    Subscribed
}
