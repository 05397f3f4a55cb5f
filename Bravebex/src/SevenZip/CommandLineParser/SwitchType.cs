/*
 * Enumerates kinds of command-line switch; Simple is the default value 0.
 */
namespace SevenZip.CommandLineParser {
    public enum SwitchType {
        Simple,
        PostMinus,
        LimitedPostString,
        UnLimitedPostString,
        PostChar
    };
}
