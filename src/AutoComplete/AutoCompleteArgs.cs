using System;
using System.Collections;

namespace RenraVia.AutoComplete
{
    /// <summary>
    /// Passed to a pattern-changed handler: the typed pattern in, and either the matching items or
    /// a cancelled binding out.
    /// </summary>
    public class AutoCompleteArgs : EventArgs
    {
        public string Pattern { get; set; }

        public bool CancelBinding { get; set; }

        public IEnumerable DataSource { get; set; }
    }
}
