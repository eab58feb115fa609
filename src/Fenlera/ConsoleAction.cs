using System;

namespace Fenlera {
    /// <summary>
    /// One developer-console button: its label, what it does, and (optionally) whether it can be
    /// pressed right now.
    /// </summary>
    public class ConsoleAction
    {
        public readonly string label;
        private readonly Action action;
        private readonly Func<bool> isEnabled;

        public ConsoleAction(string label, Action action, Func<bool> isEnabled = null)
        {
            this.label = label;
            this.action = action;
            this.isEnabled = isEnabled;
        }

        public bool IsEnabled()
        {
            return isEnabled == null || isEnabled();
        }

        public void Invoke()
        {
            action();
        }
    }
}
