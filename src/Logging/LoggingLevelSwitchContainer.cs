/*
 * Exposes a shared, mutable two-level map of Serilog LoggingLevelSwitch objects, keyed by string
 * at each level, for changing sink levels at runtime.
 */
using Serilog.Core;

namespace syntax.Logging
{
    /// <summary>
    /// Group of static members used to control the execution (filter) of Serilog event sinks on application runtime.
    /// </summary>
    public static class LoggingLevelSwitchContainer
    {
        public static Dictionary<string, Dictionary<string, LoggingLevelSwitch>> LoggingLevelSwitches = new Dictionary<string, Dictionary<string, LoggingLevelSwitch>>();
    }
}
