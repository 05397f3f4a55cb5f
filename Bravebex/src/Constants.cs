/// <summary>
/// Compile-time settings: version-check endpoints, the platform string sent with the check, the
/// server host and a package file number.
/// </summary>
static public class Constants
{
    public const string _SERVER_VERSION_CHECK_URL = "http://versioncheck.example/get_ver";

	public const string _SERVER_HOST = "game.example";

	public const int curPackageVersionFileNumber = 28;

	public const string _SERVER_VERSION_PLATFORM = "android";

	public const string newURL = "http://versioncheck.example:80/getsvrlist";
}
