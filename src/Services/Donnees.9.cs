namespace DalsaLix.Services;

public static partial class Donnees
{
}
