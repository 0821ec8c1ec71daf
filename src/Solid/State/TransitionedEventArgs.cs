using System;

namespace Solid.State
{

  /// <summary>
  /// Transition event arguments.
  /// </summary>
  public class TransitionedEventArgs : EventArgs
  {

    /// <summary>
    /// States are identified by their Type, not by an instance.
    /// </summary>
    private Type _sourceState;
    private Type _targetState;

    /// <summary>
    /// Initializes a new instance of the TransitionedEventArgs class with just
    /// the source and target states.
    /// </summary>
    /// <param name="sourceState">
    /// The source state.
    /// </param>
    /// <param name="targetState">
    /// The target state.
    /// </param>
    public TransitionedEventArgs(Type sourceState, Type targetState)
    {
      // Set only here and exposed read-only, so a handler sees the two states the transition was
      // raised with.
      _sourceState = sourceState;
      _targetState = targetState;
    }

    /// <summary>
    /// The source state.
    /// </summary>
    public Type SourceState
    {
      get { return _sourceState; }
    }

    /// <summary>
    /// The target state.
    /// </summary>
    public Type TargetState
    {
      get { return _targetState; }
    }

  }
  
}
