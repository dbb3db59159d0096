using System;
using System.Data.Common;
using Npgsql;

namespace DalsaLix.Services;

/// <summary>
/// Source de connexions reconstruite quand le changement est visible par la source.
/// </summary>
public sealed class SourceSuivie : IDisposable
{
    private readonly Func<string> _chaine;
    private readonly Func<object?>? _jeton;
    private readonly object _verrou = new();
    private NpgsqlDataSource? _courante;
    private string? _derniere;
    private object? _dernierJeton;

    public SourceSuivie(Func<string> chaine, Func<object?>? jeton = null)
    {
        _chaine = chaine;
        _jeton = jeton;
    }

    public NpgsqlConnection Ouvrir()
    {
        lock (_verrou)
        {
            // Both values are read under the lock so the comparison and rebuild see one consistent
            // pair.
            var c = _chaine();
            var j = _jeton?.Invoke();
            // The token is compared by reference, so a boxed value returns a new instance each
            // call and forces a rebuild; return the same object to keep the pool.
            if (_courante is null || c != _derniere || j != _dernierJeton)
            {
                _courante?.Dispose();
                // Cleared before Create: if Create throws, the disposed source is not kept for reuse.
                _courante = null;
                _courante = NpgsqlDataSource.Create(c);
                _derniere = c;
                _dernierJeton = j;
            }
            return _courante.OpenConnection();
        }
    }

    public void Dispose()
    {
        lock (_verrou)
        {
            _courante?.Dispose();
            // Cleared so a later Ouvrir builds a fresh source instead of using a disposed one.
            _courante = null;
        }
    }
}
