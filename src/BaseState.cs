/// <summary>
/// Base of the marker wait state; it holds no members of its own.
/// </summary>
internal class BaseState
{
}
