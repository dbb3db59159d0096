/*
 * Three shell theme settings; Auto is the default, with value 0.
 */
namespace DalsaLix.Services;

public enum ThemeShell { Auto, Clair, Sombre }
