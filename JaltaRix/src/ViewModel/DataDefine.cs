/*
 * Declares LogType, an enum with three members: message, warning and error.
 */
namespace JaltaRix.ViewModel
{
    public enum LogType {
        message,
        warning,
        error,
    };
}
