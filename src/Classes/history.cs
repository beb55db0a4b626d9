using System.Collections.Generic;

namespace Prediktor1.Classes {
    /// <summary>
    /// Undo stack: each entry is { ArrayList of blocks, ArrayList of lines } taken before a change.
    /// </summary>
    public class history : Stack<object[]> {
    }
}
