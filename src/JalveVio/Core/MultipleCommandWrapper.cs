using System.Collections.Generic;

namespace JalveVio.Core
{
    /// <summary>
    /// Several command states undone and redone as one named step.
    /// </summary>
    public record MultipleCommandWrapper(List<ICommandState> commandStates, string name) : ICommandState;
}
