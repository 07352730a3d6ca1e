/*
 * Mutable holder pairing an integer exit code with an output string.
 */
namespace DradaVio {
    internal sealed class CommandResult {
        public int ExitCode;
        /// <summary>
        /// Null until assigned, since no constructor sets either field.
        /// </summary>
        public string Output;
    }
}
